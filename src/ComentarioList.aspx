<%@ Page Title="Comentarios" Language="C#" MasterPageFile="~/MasterPage.Master" AutoEventWireup="true" CodeBehind="ComentarioList.aspx.cs" Inherits="MIR.ComentarioList" %>
<asp:Content ContentPlaceHolderID="body" runat="server">
    <h2 id="titulo">Comentarios</h2>
    <p><a id="nuevo" href="ComentarioEdit.aspx">Nuevo comentario</a></p>
    <table>
        <thead><tr><th>#</th><th>Remitente</th><th>Comentarios</th><th>Tipo</th><th>Archivo</th><th>Estatus</th><th></th></tr></thead>
        <tbody id="filas"></tbody>
    </table>
    <p id="mensaje" class="error"></p>
</asp:Content>
<asp:Content ContentPlaceHolderID="scripts" runat="server">
    <script>
        var id = Number(param('id')), m = document.getElementById('mensaje');
        document.getElementById('nuevo').href += '?id=' + id;
        function celda(tr, texto) { return tr.insertCell().appendChild(document.createTextNode(texto == null ? '' : texto)); }
        function cargar() {
            handler('ComentarioHandler', 'GetComentariosAnteproyecto', { id: id }).then(function (r) {
                document.getElementById('titulo').textContent = r.titulo;
                var filas = document.getElementById('filas');
                filas.innerHTML = '';
                r.data.forEach(function (c) {
                    var tr = filas.insertRow();
                    celda(tr, c.Consecutivo); celda(tr, c.Remitente); celda(tr, c.Comentarios); celda(tr, c.Tipo);
                    var a = tr.insertCell().appendChild(document.createElement('a'));
                    a.textContent = c.NombreArchivo || ''; if (c.URL) a.href = c.URL;
                    celda(tr, c.Estatus);
                    var td = tr.insertCell();
                    if (c.Estatus !== 'Publicado') {
                        var b = td.appendChild(document.createElement('button'));
                        b.textContent = 'Publicar';
                        b.onclick = function () {
                            llamar('ComentarioEdit.aspx', 'Actualizar', { codigoAnteproyecto: id, consecutivo: c.Consecutivo })
                                .then(function (e) { m.textContent = e; if (!e) cargar(); });
                        };
                    }
                });
            }).catch(function (x) { m.textContent = x.message; });
        }
        cargar();
    </script>
</asp:Content>
