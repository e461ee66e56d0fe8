<%@ Page Title="Secretaría" Language="C#" MasterPageFile="~/MasterPage.Master" AutoEventWireup="true" CodeBehind="SecretariaEdit.aspx.cs" Inherits="MIR.SecretariaEdit" %>
<asp:Content ContentPlaceHolderID="body" runat="server">
    <h2>Secretaría</h2>
    <form id="secretaria" style="max-width:24em">
        <input type="hidden" name="Codigo" data-numero />
        <label>Nombre <input name="Nombre" /></label>
        <label>Descripción <textarea name="Descripcion"></textarea></label>
        <p id="mensaje" class="error"></p>
        <button type="submit">Guardar</button>
    </form>
    <p><a href="SecretariaList.aspx">Secretarías</a></p>
</asp:Content>
<asp:Content ContentPlaceHolderID="scripts" runat="server">
    <script>
        var f = document.getElementById('secretaria');
        if (param('id')) handler('SecretariaHandler', 'GetSecretaria', { id: param('id') }).then(function (s) {
            llenar(f, { Codigo: s.codigo, Nombre: s.nombre, Descripcion: s.descripcion });
        });
        f.addEventListener('submit', function (e) {
            e.preventDefault();
            llamar('SecretariaEdit.aspx', 'Guardar', { item: formulario(f) }).then(function (r) {
                document.getElementById('mensaje').textContent = r.Message || 'Secretaría guardada';
                if (!r.Message && !f.Codigo.value) f.reset();
            });
        });
    </script>
</asp:Content>
