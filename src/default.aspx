<%@ Page Title="MIR" Language="C#" MasterPageFile="~/MasterPage.Master" AutoEventWireup="true" CodeBehind="default.aspx.cs" Inherits="MIR._default" %>
<asp:Content ContentPlaceHolderID="body" runat="server">
    <h2>Bienvenido a MIR</h2>
    <p>Manifestación de Impacto Regulatorio: elija una opción del menú.</p>
</asp:Content>
