<%@ Page Title="Anteproyectos" Language="C#" MasterPageFile="~/MasterPage.Master" AutoEventWireup="true" CodeBehind="AnteproyectoList.aspx.cs" Inherits="MIR.AnteproyectoList" %>
<asp:Content ContentPlaceHolderID="body" runat="server">
    <h2>Lista de anteproyectos</h2>
</asp:Content>
