<%@ Page Title="Permisos de usuario" Language="C#" MasterPageFile="~/MasterPage.Master" AutoEventWireup="true" CodeBehind="UsuarioPermisosEditar.aspx.cs" Inherits="MIR.UsuarioPermisosEditar" %>
<asp:Content ContentPlaceHolderID="body" runat="server">
    <h2>Permisos de usuario</h2>
    <form id="buscar"><label>Código del usuario <input name="idUsuario" type="number" min="1" required /></label> <button>Abrir</button></form>
    <form id="permisos" hidden>
        <h3 id="nombre"></h3>
        <table><thead><tr><th>Menú</th><th>Solo lectura</th><th>Lectura</th><th>Escritura</th></tr></thead><tbody></tbody></table>
        <button>Guardar</button>
    </form>
    <p id="mensaje" class="error"></p>
</asp:Content>
<asp:Content ContentPlaceHolderID="scripts" runat="server">
    <script>
        var id = param('idUsuario'), b = document.getElementById('buscar'), f = document.getElementById('permisos'), msj = document.getElementById('mensaje');
        function obtener(metodo) { // métodos UseHttpGet: GET (llamar hace POST)
            return fetch('UsuarioPermisosEditar.aspx/' + metodo, { headers: { 'Content-Type': 'application/json; charset=utf-8' } })
                .then(function (r) { if (!r.ok) throw new Error(r.status + ' ' + r.statusText); return r.json(); })
                .then(function (r) { return JSON.parse(r.d); });
        }
        function marcar(u) {
            document.getElementById('nombre').textContent = u.Nombre;
            f.querySelectorAll('tbody tr').forEach(function (tr) {
                var p = u.Permisos.filter(function (x) { return x.CodigoMenu == tr.dataset.codigo; })[0] || {};
                tr.cells[2].firstChild.checked = p.Lectura; tr.cells[3].firstChild.checked = p.Escritura;
            });
        }
        function usuario() { return obtener('ObtenerUsuario?idUsuario=' + encodeURIComponent(id)).then(marcar); }
        b.onsubmit = function (e) { e.preventDefault(); location.search = '?idUsuario=' + b.idUsuario.value; };
        if (id) {
            b.idUsuario.value = id;
            obtener('ObtenerMenu').then(function (r) {
                r.Menu.forEach(function (m) {
                    var tr = f.querySelector('tbody').insertRow();
                    tr.dataset.codigo = m.Codigo;
                    tr.innerHTML = '<td></td><td>' + (m.AplicaSoloLectura ? 'Sí' : '') + '</td><td><input type="checkbox" /></td><td><input type="checkbox" /></td>';
                    tr.cells[0].textContent = (m.Padre == null ? '' : '\u2003') + m.Descripcion;
                });
                return usuario();
            }).then(function () { f.hidden = false; }, function (e) { msj.textContent = 'No se pudo abrir el usuario ' + id + ': ' + e.message; });
        }
        f.onsubmit = function (e) {
            e.preventDefault();
            var permisos = Array.prototype.map.call(f.querySelectorAll('tbody tr'), function (tr) {
                return { CodigoUsuario: +id, CodigoMenu: +tr.dataset.codigo, Lectura: tr.cells[2].firstChild.checked, Escritura: tr.cells[3].firstChild.checked };
            });
            llamar('UsuarioPermisosEditar.aspx', 'Guardar', { permisos: permisos }).then(function (r) {
                msj.textContent = r.Message || 'Permisos guardados';
                return usuario();
            }).catch(function (e) { msj.textContent = e.message; });
        };
    </script>
</asp:Content>
