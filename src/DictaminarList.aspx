<%@ Page Title="AIR por dictaminar" Language="C#" MasterPageFile="~/MasterPage.Master" AutoEventWireup="true" CodeBehind="DictaminarList.aspx.cs" Inherits="MIR.DictaminarList" %>
<asp:Content ContentPlaceHolderID="body" runat="server">
    <h2>AIR por dictaminar</h2>
</asp:Content>
