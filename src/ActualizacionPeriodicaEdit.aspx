<%@ Page Title="Actualización periódica" Language="C#" MasterPageFile="~/MasterPage.Master" AutoEventWireup="true" CodeBehind="ActualizacionPeriodicaEdit.aspx.cs" Inherits="MIR.ActualizacionPeriodicaEdit" %>
<asp:Content ContentPlaceHolderID="body" runat="server">
    <h2>Actualización periódica</h2>
    <form id="nueva" style="max-width:30em">
        <label>Código del anteproyecto <input name="CodigoAnteproyecto" type="number" min="1" /></label>
        <label>Descripción <textarea name="Descripcion" rows="3"></textarea></label>
        <label>Archivos <input id="archivos" type="file" multiple /></label>
        <button type="submit">Guardar</button>
    </form>
    <form id="estatus" style="max-width:30em">
        <h3>Estatus</h3>
        <label>Código de la actualización <input name="Codigo" type="number" min="1" /></label>
        <label>Estatus <input name="Estatus" type="number" /></label>
        <button type="submit">Actualizar estatus</button>
    </form>
    <form id="air" style="max-width:30em">
        <h3>Unir al AIR</h3>
        <label>Código del AIR <input name="Codigo" type="number" min="1" /></label>
        <label>Código del anteproyecto <input name="CodigoAnteproyecto" type="number" min="1" /></label>
        <button type="submit">Unir las actualizaciones sin AIR</button>
    </form>
    <p id="mensaje" class="error"></p>
</asp:Content>
<asp:Content ContentPlaceHolderID="scripts" runat="server">
    <script>
        var mensaje = document.getElementById('mensaje');
        function fallo(e) { mensaje.textContent = e.message; }
        function enviar(id, accion) {
            document.getElementById(id).addEventListener('submit', function (e) {
                e.preventDefault();
                accion(formulario(e.target)).then(function (r) { mensaje.textContent = r.Resultado || 'Hecho'; }, fallo);
            });
        }
        document.getElementById('nueva').addEventListener('submit', function (e) {
            e.preventDefault();
            var archivos = document.getElementById('archivos').files, item = formulario(e.target);
            (archivos.length ? subir(archivos) : Promise.resolve({ token: '', listFiles: [] })).then(function (s) {
                return llamar('ActualizacionPeriodicaEdit.aspx', 'Guardar', { item: item, token: s.token, listFiles: s.listFiles });
            }).then(function (r) {
                mensaje.textContent = r.Mensaje || (typeof r.Resultado === 'string' ? r.Resultado : 'Actualización guardada con el código ' + r.Resultado);
            }, fallo);
        });
        enviar('estatus', function (item) { return llamar('ActualizacionPeriodicaEdit.aspx', 'ActualizarEstatus', { item: item }); });
        enviar('air', function (item) { return llamar('ActualizacionPeriodicaEdit.aspx', 'ActualizarAirActualizacionPeriodica', { item: item }); });
    </script>
</asp:Content>
