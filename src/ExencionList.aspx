<%@ Page Title="Exenciones" Language="C#" MasterPageFile="~/MasterPage.Master" AutoEventWireup="true" CodeBehind="ExencionList.aspx.cs" Inherits="MIR.ExencionList" %>
<asp:Content ContentPlaceHolderID="body" runat="server">
    <h2>Exenciones</h2>
</asp:Content>
