<%@ Page Title="UMR" Language="C#" MasterPageFile="~/MasterPage.Master" AutoEventWireup="true" CodeBehind="UMR.aspx.cs" Inherits="MIR.UMR" %>
<asp:Content ContentPlaceHolderID="body" runat="server">
    <h2>Unidad de Mejora Regulatoria</h2>
    <p>Dependencia de la UMR: <b id="actual">ninguna</b></p>
    <form id="umr" style="max-width:24em">
        <input type="hidden" name="Codigo" data-numero />
        <label>Dependencia <select name="CodigoDependencia" data-numero><option value="">Seleccione</option></select></label>
        <p id="mensaje" class="error"></p>
        <button type="submit">Guardar</button>
    </form>
</asp:Content>
<asp:Content ContentPlaceHolderID="scripts" runat="server">
    <script>
        var f = document.getElementById('umr'), deps = [];
        function cargar() {
            return handler('DependenciaHandler', 'GetDependenciaUMR').then(function (u) {
                var d = deps.filter(function (x) { return x.CodigoDependencia === u.CodigoDependencia; })[0];
                document.getElementById('actual').textContent = d ? d.Nombre : 'ninguna';
                llenar(f, u.Codigo ? u : { Codigo: '', CodigoDependencia: '' });
            });
        }
        handler('DependenciaHandler', 'ObtenerDependencias').then(function (r) {
            deps = r.data;
            opciones(f.CodigoDependencia, deps, 'CodigoDependencia', 'Nombre');
            return cargar();
        });
        f.addEventListener('submit', function (e) {
            e.preventDefault();
            llamar('UMR.aspx', 'Guardar', { item: formulario(f) }).then(function (r) {
                document.getElementById('mensaje').textContent = r.Message || 'UMR guardada';
                cargar();
            });
        });
    </script>
</asp:Content>
