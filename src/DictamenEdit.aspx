<%@ Page Title="Dictamen" Language="C#" MasterPageFile="~/MasterPage.Master" AutoEventWireup="true" CodeBehind="DictamenEdit.aspx.cs" Inherits="MIR.DictamenEdit" %>
<asp:Content ContentPlaceHolderID="body" runat="server">
    <h2>Dictamen</h2>
    <form id="dictamen" style="max-width:30em">
        <label>Código del anteproyecto (vacío: nuevo) <input name="Codigo" type="number" /></label>
        <label>Título <input name="Titulo" /></label>
        <label>Dependencia <select name="CodigoDependencia" data-numero><option value="">Seleccione</option></select></label>
        <label>Documentos <input name="archivos" type="file" multiple /></label>
        <p id="mensaje" class="error"></p>
        <button type="submit">Guardar</button>
    </form>
</asp:Content>
<asp:Content ContentPlaceHolderID="scripts" runat="server">
    <script>
        var f = document.getElementById('dictamen'), m = document.getElementById('mensaje');
        handler('DependenciaHandler', 'ObtenerDependencias').then(function (r) {
            opciones(f.CodigoDependencia, r.data, 'CodigoDependencia', 'Nombre');
        });
        f.addEventListener('submit', function (e) {
            e.preventDefault();
            var item = formulario(f);
            delete item.archivos;
            (f.archivos.files.length ? subir(f.archivos.files) : Promise.resolve({ token: '', listFiles: [] })).then(function (s) {
                return llamar('DictamenEdit.aspx', 'Guardar', { item: item, token: s.token, listFiles: s.listFiles });
            }).then(function (r) {
                m.textContent = r.Mensaje || 'Guardado: anteproyecto ' + r.Codigo;
                if (!r.Mensaje) f.reset();
            }).catch(function (x) { m.textContent = x.message; });
        });
    </script>
</asp:Content>
