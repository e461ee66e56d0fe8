<%@ Page Title="Cuestionario de impacto moderado" Language="C#" MasterPageFile="~/MasterPage.Master" AutoEventWireup="true" CodeBehind="CuestionarioImpactoMedio.aspx.cs" Inherits="MIR.CuestionarioImpactoMedio" %>
<asp:Content ContentPlaceHolderID="body" runat="server">
    <h2>Cuestionario de impacto moderado</h2>
    <form id="cue" style="max-width:30em">
        <label>Documentos <input id="docs" type="file" multiple /></label>
        <p class="error"></p><button>Guardar</button>
    </form>
    <form id="acc" hidden>
        <h3>Acciones de regulación propuestas</h3>
        <table><thead><tr id="enc"><th>Código</th></tr></thead><tbody id="lista"></tbody><tbody id="nuevas"></tbody></table>
        <button type="button" id="mas">Agregar renglón</button>
        <p class="error"></p><button>Guardar acciones</button>
    </form>
</asp:Content>
<asp:Content ContentPlaceHolderID="scripts" runat="server">
    <script>
        var P = 'CuestionarioImpactoMedio.aspx', LLAVE = 'CodigoCuestionarioModeradoImpacto', LISTA = 'ObtenerAccionRegulacionPropuestasModeradoImpacto', codigo = 0,
            campos = ['Accion', 'NombredelTramite', 'Tipo', 'Vigencia', 'MedioDePresentacion', 'Requisitos', 'Poblacion', 'Ficta', 'Plazo', 'Homoclave', 'Justificacion'];
        function msj(f, t) { f.querySelector('.error').textContent = t; }
        function celda(tr, hijo) { tr.insertCell().appendChild(typeof hijo === 'string' ? document.createTextNode(hijo) : hijo); }
        ['Acción', 'Trámite', 'Tipo', 'Vigencia', 'Medio de presentación', 'Requisitos', 'Población', 'Ficta', 'Plazo', 'Homoclave', 'Justificación']
            .forEach(function (t) { enc.appendChild(document.createElement('th')).textContent = t; });
        function renglon() {
            var tr = nuevas.insertRow(); celda(tr, '');
            campos.forEach(function (c) { var i = document.createElement('input'); i.name = c; celda(tr, i); });
        }
        function listar() {
            return handler('AccionRegulacionPropuestaHandler', LISTA, { id: codigo }).then(function (r) {
                lista.innerHTML = '';
                r.data.forEach(function (a) { var tr = lista.insertRow(); celda(tr, String(a.Codigo)); campos.forEach(function (c) { celda(tr, a[c] || ''); }); });
            });
        }
        function abrir(c) { codigo = c; acc.hidden = false; if (!nuevas.rows.length) renglon(); return listar(); }
        mas.onclick = renglon;
        cue.onsubmit = function (e) {
            e.preventDefault(); msj(cue, '');
            (docs.files.length ? subir(docs.files) : Promise.resolve({ token: '', listFiles: [] })).then(function (s) {
                return llamar(P, 'Guardar', { item: { Codigo: codigo, CodigoAnteproyecto: Number(param('id')) }, token: s.token, listFiles: s.listFiles });
            }).then(function (r) {
                msj(cue, r.Mensaje || 'Guardado con el código ' + r.Codigo);
                if (!r.Mensaje) { docs.value = ''; return abrir(r.Codigo); }
            }).catch(function (x) { msj(cue, x.message); });
        };
        acc.onsubmit = function (e) {
            e.preventDefault(); msj(acc, '');
            var item = Array.prototype.map.call(nuevas.rows, function (tr) {
                var o = {}; o[LLAVE] = codigo;
                tr.querySelectorAll('input').forEach(function (i) { if (i.value) o[i.name] = i.value; });
                return o;
            });
            llamar(P, 'GuardarTablas', { item: item }).then(function (r) {
                msj(acc, r.Mensaje || 'Acciones guardadas');
                if (!r.Mensaje) { nuevas.innerHTML = ''; renglon(); return listar(); }
            }).catch(function (x) { msj(acc, x.message); });
        };
    </script>
</asp:Content>
