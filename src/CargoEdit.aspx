<%@ Page Title="Cargo" Language="C#" MasterPageFile="~/MasterPage.Master" AutoEventWireup="true" CodeBehind="CargoEdit.aspx.cs" Inherits="MIR.CargoEdit" %>
<asp:Content ContentPlaceHolderID="body" runat="server">
    <h2>Cargo</h2>
    <form id="cargo" style="max-width:24em">
        <input type="hidden" name="Codigo" data-numero />
        <label>Nombre <input name="Nombre" /></label>
        <label>Descripción <textarea name="Descripcion"></textarea></label>
        <p id="mensaje" class="error"></p>
        <button type="submit">Guardar</button>
    </form>
    <p><a href="CargoList.aspx">Cargos</a></p>
</asp:Content>
<asp:Content ContentPlaceHolderID="scripts" runat="server">
    <script>
        var f = document.getElementById('cargo');
        if (param('id')) handler('CargoHandler', 'GetCargo', { id: param('id') }).then(function (c) { llenar(f, c); });
        f.addEventListener('submit', function (e) {
            e.preventDefault();
            llamar('CargoEdit.aspx', 'Guardar', { item: formulario(f) }).then(function (r) {
                document.getElementById('mensaje').textContent = r.Mensaje || 'Cargo guardado';
                if (!r.Mensaje && !f.Codigo.value) f.reset();
            });
        });
    </script>
</asp:Content>
