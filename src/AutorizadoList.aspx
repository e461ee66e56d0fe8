<%@ Page Title="AIR autorizados" Language="C#" MasterPageFile="~/MasterPage.Master" AutoEventWireup="true" CodeBehind="AutorizadoList.aspx.cs" Inherits="MIR.AutorizadoList" %>
<asp:Content ContentPlaceHolderID="body" runat="server">
    <h2>AIR autorizados</h2>
</asp:Content>
