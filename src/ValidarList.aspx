<%@ Page Title="AIR por validar" Language="C#" MasterPageFile="~/MasterPage.Master" AutoEventWireup="true" CodeBehind="ValidarList.aspx.cs" Inherits="MIR.ValidarList" %>
<asp:Content ContentPlaceHolderID="body" runat="server">
    <h2>AIR por validar</h2>
</asp:Content>
