<%@ Page Title="Anteproyecto" Language="C#" MasterPageFile="~/MasterPage.Master" AutoEventWireup="true" CodeBehind="AnteproyectoEdit.aspx.cs" Inherits="MIR.AnteproyectoEdit" %>
<asp:Content ContentPlaceHolderID="body" runat="server">
    <h2>Anteproyecto</h2>
    <form id="anteproyecto" style="max-width:30em">
        <label>Código (vacío: nuevo) <input name="Codigo" type="number" /></label>
        <label>Título <input name="Titulo" /></label>
        <label>Dependencia <select name="CodigoDependencia" data-numero><option value="">Seleccione</option></select></label>
        <label>Documentos <input name="archivos" type="file" multiple /></label>
        <p id="mensaje" class="error"></p>
        <button type="submit">Guardar</button>
    </form>
    <h3>Estatus</h3>
    <form id="estatus" style="max-width:30em">
        <label>Código <input name="Codigo" type="number" /></label>
        <label>Estatus <input name="Estatus" type="number" /></label>
        <p id="mensajeEstatus" class="error"></p>
        <button type="submit">Actualizar estatus</button>
    </form>
</asp:Content>
<asp:Content ContentPlaceHolderID="scripts" runat="server">
    <script>
        var f = document.getElementById('anteproyecto'), m = document.getElementById('mensaje');
        handler('DependenciaHandler', 'ObtenerDependencias').then(function (r) {
            opciones(f.CodigoDependencia, r.data, 'CodigoDependencia', 'Nombre');
        });
        f.addEventListener('submit', function (e) {
            e.preventDefault();
            var item = formulario(f);
            delete item.archivos;
            (f.archivos.files.length ? subir(f.archivos.files) : Promise.resolve({ token: '', listFiles: [] })).then(function (s) {
                return llamar('AnteproyectoEdit.aspx', 'Guardar', { item: item, token: s.token, listFiles: s.listFiles });
            }).then(function (r) {
                m.textContent = r.Mensaje;
                if (r.Mensaje) return;
                m.innerHTML = 'Anteproyecto guardado con código ' + r.Codigo + '. <a href="ComentarioList.aspx?id=' + r.Codigo + '">Comentarios</a>';
                f.reset();
            }).catch(function (x) { m.textContent = x.message; });
        });
        document.getElementById('estatus').addEventListener('submit', function (e) {
            e.preventDefault();
            llamar('AnteproyectoEdit.aspx', 'ActualizarEstatus', { item: formulario(e.target) }).then(function (r) {
                document.getElementById('mensajeEstatus').textContent = r.Mensaje || 'Estatus actualizado';
            });
        });
    </script>
</asp:Content>
