<%@ Page Title="Dependencia" Language="C#" MasterPageFile="~/MasterPage.Master" AutoEventWireup="true" CodeBehind="DependenciaEdit.aspx.cs" Inherits="MIR.DependenciaEdit" %>
<asp:Content ContentPlaceHolderID="body" runat="server">
    <h2>Dependencia</h2>
    <form id="dependencia" style="max-width:24em">
        <input type="hidden" name="Codigo" data-numero />
        <label>Nombre <input name="Nombre" /></label>
        <label>Descripción <textarea name="Descripcion"></textarea></label>
        <label>Secretaría <select name="CodigoSecretaria" data-numero><option value="">Seleccione</option></select></label>
        <label>Código del usuario titular <input name="CodigoUsuarioTitular" type="number" min="1" /></label>
        <label>Código del usuario enlace <input name="CodigoUsuarioEnlace" type="number" min="1" /></label>
        <p id="mensaje" class="error"></p>
        <button type="submit">Guardar</button>
    </form>
    <p><a href="DependenciaList.aspx">Dependencias</a></p>
</asp:Content>
<asp:Content ContentPlaceHolderID="scripts" runat="server">
    <script>
        var f = document.getElementById('dependencia');
        handler('SecretariaHandler', 'ObtenerSecretarias').then(function (r) {
            opciones(f.CodigoSecretaria, r.response, 'Codigo', 'Nombre');
            if (param('id')) return handler('DependenciaHandler', 'GetDependencia', { id: param('id') }).then(function (d) { llenar(f, d); });
        });
        f.addEventListener('submit', function (e) {
            e.preventDefault();
            llamar('DependenciaEdit.aspx', 'Guardar', { item: formulario(f) }).then(function (r) {
                document.getElementById('mensaje').textContent = r.Mensaje || 'Dependencia guardada';
                if (!r.Mensaje && !f.Codigo.value) f.reset();
            });
        });
    </script>
</asp:Content>
