<%@ Page Title="Dependencias" Language="C#" MasterPageFile="~/MasterPage.Master" AutoEventWireup="true" CodeBehind="DependenciaList.aspx.cs" Inherits="MIR.DependenciaList" %>
<asp:Content ContentPlaceHolderID="body" runat="server">
    <h2>Dependencias</h2>
    <p><a href="DependenciaEdit.aspx">Nueva dependencia</a></p>
    <label style="max-width:24em">Secretaría <select id="secretaria"><option value="">Todas</option></select></label>
    <table>
        <thead><tr><th>Nombre</th><th>Secretaría</th><th>Descripción</th></tr></thead>
        <tbody id="filas"></tbody>
    </table>
</asp:Content>
<asp:Content ContentPlaceHolderID="scripts" runat="server">
    <script>
        var sel = document.getElementById('secretaria'), filas = document.getElementById('filas');
        function mostrar() {
            var q = sel.value ? handler('DependenciaHandler', 'ObtenerPorSecretaria', { id: sel.value })
                : handler('DependenciaHandler', 'ObtenerDependencias');
            q.then(function (r) {
                filas.innerHTML = '';
                r.data.forEach(function (d) {
                    var tr = filas.insertRow(), a = document.createElement('a');
                    a.href = 'DependenciaEdit.aspx?id=' + d.CodigoDependencia;
                    a.textContent = d.Nombre;
                    tr.insertCell().appendChild(a);
                    tr.insertCell().textContent = d.Secretaria;
                    tr.insertCell().textContent = d.Descripcion || '';
                });
            });
        }
        handler('SecretariaHandler', 'ObtenerSecretarias').then(function (r) { opciones(sel, r.response, 'Codigo', 'Nombre'); });
        sel.addEventListener('change', mostrar);
        mostrar();
    </script>
</asp:Content>
