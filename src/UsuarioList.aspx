<%@ Page Title="Usuarios" Language="C#" MasterPageFile="~/MasterPage.Master" AutoEventWireup="true" CodeBehind="UsuarioList.aspx.cs" Inherits="MIR.UsuarioList" %>
<asp:Content ContentPlaceHolderID="body" runat="server">
    <h2>Usuarios</h2>
    <p><a href="UsuariosEdit.aspx">Nuevo usuario</a></p>
</asp:Content>
