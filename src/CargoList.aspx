<%@ Page Title="Cargos" Language="C#" MasterPageFile="~/MasterPage.Master" AutoEventWireup="true" CodeBehind="CargoList.aspx.cs" Inherits="MIR.CargoList" %>
<asp:Content ContentPlaceHolderID="body" runat="server">
    <h2>Cargos</h2>
    <p><a href="CargoEdit.aspx">Nuevo cargo</a></p>
    <table>
        <thead><tr><th>Nombre</th><th>Descripción</th></tr></thead>
        <tbody id="filas"></tbody>
    </table>
</asp:Content>
<asp:Content ContentPlaceHolderID="scripts" runat="server">
    <script>
        handler('CargoHandler', 'ObtenerCargos').then(function (r) {
            r.data.forEach(function (s) {
                var tr = document.getElementById('filas').insertRow(), a = document.createElement('a');
                a.href = 'CargoEdit.aspx?id=' + s.Codigo;
                a.textContent = s.Nombre;
                tr.insertCell().appendChild(a);
                tr.insertCell().textContent = s.Descripcion || '';
            });
        });
    </script>
</asp:Content>
