<%@ Page Title="Usuarios" Language="C#" MasterPageFile="~/MasterPage.Master" AutoEventWireup="true" CodeBehind="UsuarioList.aspx.cs" Inherits="MIR.UsuarioList" %>
<asp:Content ContentPlaceHolderID="body" runat="server">
    <h2>Usuarios</h2>
</asp:Content>
