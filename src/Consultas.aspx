<%@ Page Title="Consultas" Language="C#" MasterPageFile="~/MasterPage.Master" AutoEventWireup="true" CodeBehind="Consultas.aspx.cs" Inherits="MIR.Consultas" %>
<asp:Content ContentPlaceHolderID="body" runat="server">
    <h2>Consultas</h2>
</asp:Content>
