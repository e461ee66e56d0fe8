<%@ Page Title="Secretarías" Language="C#" MasterPageFile="~/MasterPage.Master" AutoEventWireup="true" CodeBehind="SecretariaList.aspx.cs" Inherits="MIR.SecretariaList" %>
<asp:Content ContentPlaceHolderID="body" runat="server">
    <h2>Secretarías</h2>
    <p><a href="SecretariaEdit.aspx">Nueva secretaría</a></p>
    <table>
        <thead><tr><th>Nombre</th><th>Descripción</th></tr></thead>
        <tbody id="filas"></tbody>
    </table>
</asp:Content>
<asp:Content ContentPlaceHolderID="scripts" runat="server">
    <script>
        handler('SecretariaHandler', 'ObtenerSecretarias').then(function (r) {
            r.response.forEach(function (s) {
                var tr = document.getElementById('filas').insertRow(), a = document.createElement('a');
                a.href = 'SecretariaEdit.aspx?id=' + s.Codigo;
                a.textContent = s.Nombre;
                tr.insertCell().appendChild(a);
                tr.insertCell().textContent = s.Descripcion || '';
            });
        });
    </script>
</asp:Content>
