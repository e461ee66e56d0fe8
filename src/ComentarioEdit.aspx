<%@ Page Title="Comentario" Language="C#" MasterPageFile="~/MasterPage.Master" AutoEventWireup="true" CodeBehind="ComentarioEdit.aspx.cs" Inherits="MIR.ComentarioEdit" %>
<asp:Content ContentPlaceHolderID="body" runat="server">
    <h2>Nuevo comentario</h2>
    <form id="comentario" style="max-width:30em">
        <label>Remitente <input name="Remitente" /></label>
        <label>Comentarios <textarea name="Comentarios" rows="5"></textarea></label>
        <label>Archivo <input name="archivo" type="file" /></label>
        <p id="mensaje" class="error"></p>
        <button type="submit">Guardar</button>
    </form>
    <p><a id="lista" href="ComentarioList.aspx">Comentarios del anteproyecto</a></p>
</asp:Content>
<asp:Content ContentPlaceHolderID="scripts" runat="server">
    <script>
        var f = document.getElementById('comentario'), m = document.getElementById('mensaje'), id = Number(param('id'));
        document.getElementById('lista').href += '?id=' + id;
        f.addEventListener('submit', function (e) {
            e.preventDefault();
            var item = formulario(f);
            delete item.archivo;
            item.CodigoAnteproyecto = id;
            (f.archivo.files.length ? subir(f.archivo.files) : Promise.resolve({ token: '', listFiles: [] })).then(function (s) {
                return llamar('ComentarioEdit.aspx', 'Guardar', { item: item, token: s.token, listFiles: s.listFiles });
            }).then(function (r) {
                m.textContent = r || 'Comentario guardado';
                if (!r) f.reset();
            }).catch(function (x) { m.textContent = x.message; });
        });
    </script>
</asp:Content>
