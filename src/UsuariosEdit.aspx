<%@ Page Title="Usuario" Language="C#" MasterPageFile="~/MasterPage.Master" AutoEventWireup="true" CodeBehind="UsuariosEdit.aspx.cs" Inherits="MIR.UsuariosEdit" %>
<asp:Content ContentPlaceHolderID="body" runat="server">
    <h2>Nuevo usuario</h2>
    <form id="nuevo" style="max-width:24em">
        <label>Nombre <input name="Nombre" required /></label>
        <label>Apellido paterno <input name="ApellidoPaterno" /></label>
        <label>Apellido materno <input name="ApellidoMaterno" /></label>
        <label>Usuario <input name="Login" required autocomplete="off" /></label>
        <label>Contraseña <input name="Password" type="password" required autocomplete="new-password" /></label>
        <p id="mensaje" class="error"></p>
        <button type="submit">Guardar</button>
    </form>
</asp:Content>
<asp:Content ContentPlaceHolderID="scripts" runat="server">
    <script>
        document.getElementById('nuevo').addEventListener('submit', function (e) {
            e.preventDefault();
            var f = e.target, usuario = {};
            Array.prototype.forEach.call(f.elements, function (c) { if (c.name) usuario[c.name] = c.value; });
            llamar('UsuariosEdit.aspx', 'Guardar', { usuario: usuario }).then(function (m) {
                document.getElementById('mensaje').textContent = m || 'Usuario guardado';
                if (!m) f.reset();
            });
        });
    </script>
</asp:Content>
