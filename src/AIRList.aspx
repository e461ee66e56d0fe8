<%@ Page Title="AIR" Language="C#" MasterPageFile="~/MasterPage.Master" AutoEventWireup="true" CodeBehind="AIRList.aspx.cs" Inherits="MIR.AIRList" %>
<asp:Content ContentPlaceHolderID="styles" runat="server">
    <style>
        .rejilla { display: grid; grid-template-columns: repeat(4, 1fr); gap: 0 1em; max-width: 60em; }
        .rejilla label input[type=checkbox] { width: auto; }
        .botones button, .docs button { margin-right: .4em; }
        .docs label { display: inline-block; width: 18em; margin-right: .4em; }
    </style>
</asp:Content>
<asp:Content ContentPlaceHolderID="body" runat="server">
    <h2>AIR</h2>
    <form id="air" onsubmit="return false">
        <div class="rejilla">
            <label>Código del AIR (vacío: nuevo) <input name="Codigo" type="number" min="1" /></label>
            <label>Código del anteproyecto <input name="CodigoAnteproyecto" type="number" min="1" /></label>
            <label>Tipo de trámite <select name="TipoTramite" data-numero><option value="1">Ordinario</option><option value="2">Emergencia</option></select></label>
            <label>Usuario actual <select name="UsuarioActual" data-numero><option value="1">Titular</option><option value="2">Dependencia</option><option value="3">Enlace</option></select></label>
            <label>Estatus (para Guardar) <select name="Estatus" data-numero><option value=""></option><option value="1">Validado</option><option value="2">En proceso de dictamen</option><option value="3">Rechazado</option><option value="4">Cálculo de fechas</option><option value="5">Cuestionario en proceso</option><option value="6">Aviso de intención realizado</option><option value="7">Concluido</option></select></label>
            <label>Fecha de creación <input name="FechaCreacion" type="date" /></label>
            <label>Fecha de validación <input name="FechaValidacion" type="date" /></label>
            <label>Fecha para dictaminar <input name="FechaDictaminar" type="date" /></label>
            <label>Fecha de publicación en el DOF <input name="FechaPublicacionDOF" type="date" /></label>
            <label>Fecha de consulta pública <input name="FechaConsultaPublica" type="date" /></label>
            <label>Días de creación <input name="DiasCreacionTranscurridos" type="number" /></label>
            <label>Días de validación <input name="DiasValidacionTranscurridos" type="number" /></label>
            <label>Días de dictamen <input name="DiasDictamenTranscurridos" type="number" /></label>
            <label>Días de cuestionario <input name="DiasCuestionarioTranscurridos" type="number" /></label>
            <label><input name="cuestionario" type="checkbox" /> Con cuestionario</label>
        </div>
        <div class="botones">
            <button type="button" data-metodo="Guardar">Guardar</button>
            <button type="button" data-metodo="AIRValidacion">Validación</button>
            <button type="button" data-metodo="AIRValidado">Validado</button>
            <button type="button" data-metodo="AIRProcesoDictamen">En proceso de dictamen</button>
            <button type="button" data-metodo="AIRRechazado">Rechazado</button>
            <button type="button" data-metodo="AIRProceso">Cuestionario en proceso</button>
            <button type="button" data-metodo="AIRInformacion">Aviso de intención</button>
            <button type="button" data-metodo="AIRConcluido">Concluido</button>
            <button type="button" data-metodo="GuardarConsultaPublica">Guardar consulta pública</button>
            <button type="button" data-metodo="GuardarFechaDof">Guardar fecha del DOF</button>
        </div>
        <h3>Documentos</h3>
        <div class="docs">
            <label>Dictamen parcial <input id="DP" type="file" /></label><button type="button" data-archivo="DP" data-guardar="GuardarDictamenParcial">Guardar dictamen parcial</button><br />
            <label>Dictamen final <input id="DF" type="file" /></label><button type="button" data-archivo="DF" data-guardar="GuardarDictamenFinal">Guardar dictamen final</button><br />
            <label>Constancia de publicidad <input id="CP" type="file" /></label><button type="button" data-archivo="CP" data-guardar="GuardarConstanciaPublicidad">Guardar constancia</button>
        </div>
        <p id="mensaje" class="error"></p>
        <h3>Comentarios del AIR</h3>
        <label style="max-width:40em">Comentario <textarea id="comentario" rows="3"></textarea></label>
        <button type="button" id="comentar">Guardar comentario</button>
    </form>
    <h3>Comentarios de los AIR del anteproyecto</h3>
    <table>
        <thead><tr><th>Código</th><th>Comentario</th><th>Fecha</th><th>Estatus del AIR</th></tr></thead>
        <tbody id="comentarios"></tbody>
    </table>
</asp:Content>
<asp:Content ContentPlaceHolderID="scripts" runat="server">
    <script>
        // Las fechas van como las da el campo date (aaaa-mm-dd): el servidor las lee así.
        var f = document.getElementById('air'), mensaje = document.getElementById('mensaje');
        function responder(r) { mensaje.textContent = r.msj || 'Hecho'; comentarios(); }
        function fallo(e) { mensaje.textContent = e.message; }
        function comentarios() {
            var t = document.getElementById('comentarios'), a = f.elements.CodigoAnteproyecto.value;
            t.innerHTML = '';
            if (a) handler('ComentarioHandler', 'ObtenerComentario', { id: a }).then(function (r) {
                r.data.forEach(function (c) {
                    var tr = t.insertRow();
                    [c.Codigo, c.Comentario, String(c.fechaComentario).replace('T', ' ').slice(0, 16), c.estatus]
                        .forEach(function (v) { tr.insertCell().textContent = v; });
                });
            }, fallo);
        }
        f.elements.CodigoAnteproyecto.addEventListener('change', comentarios);
        document.querySelectorAll('[data-metodo]').forEach(function (b) {
            b.addEventListener('click', function () {
                llamar('AIRList.aspx', b.dataset.metodo, { item: formulario(f) }).then(responder, fallo);
            });
        });
        document.querySelectorAll('[data-archivo]').forEach(function (b) {
            b.addEventListener('click', function () {
                var archivos = document.getElementById(b.dataset.archivo).files;
                (archivos.length ? subir(archivos) : Promise.resolve({ token: '', listFiles: [] })).then(function (s) {
                    var datos = { item: formulario(f), token: s.token };
                    datos['listFiles' + b.dataset.archivo] = s.listFiles;
                    return llamar('AIRList.aspx', b.dataset.guardar, datos);
                }).then(responder, fallo);
            });
        });
        document.getElementById('comentar').addEventListener('click', function () {
            var item = { CodigoAIR: formulario(f).Codigo || 0, Comentario: document.getElementById('comentario').value };
            llamar('AIRList.aspx', 'GuardarComentario', { item: item }).then(responder, fallo);
        });
    </script>
</asp:Content>
