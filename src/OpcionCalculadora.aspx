<%@ Page Title="Calculadora de impacto" Language="C#" MasterPageFile="~/MasterPage.Master" AutoEventWireup="true" CodeBehind="OpcionCalculadora.aspx.cs" Inherits="MIR.OpcionCalculadora" %>
<asp:Content ContentPlaceHolderID="styles" runat="server"><style>form { max-width: 30em } input[type=checkbox] { width: auto }</style></asp:Content>
<asp:Content ContentPlaceHolderID="body" runat="server">
    <h2>Calculadora de impacto</h2>
    <form id="calc">
        <label>Tipo de regulación <select name="TipoRegulacion" data-numero><option></option></select></label>
        <label>Tipo de ordenamiento <select name="TipoOrdenamiento" data-numero><option></option></select></label>
        <label>Tipo de AIR <select name="TipoAIR" data-numero><option></option></select></label>
        <label>Tipo de acción <select name="TipoAccion" data-numero><option></option></select></label>
        <p class="error"></p><button>Guardar</button>
    </form>
    <h3>Exención</h3>
    <form id="exe">
        <label>Código (vacío: nueva) <input name="Codigo" type="number" /></label><button type="button">Cargar</button>
        <label>Pregunta 1 <textarea name="pregunta1"></textarea></label>
        <label>Pregunta 2 <textarea name="pregunta2"></textarea></label>
        <label><input name="publicacion" type="checkbox" /> Publicación</label>
        <label>Documentos <input id="docs" type="file" multiple /></label>
        <ul id="ligas"></ul>
        <label><input id="autorizado" type="checkbox" /> Autorizada</label><button type="button">Guardar estatus</button>
        <p class="error"></p><button>Guardar</button>
    </form>
    <h3>Emergencia</h3>
    <form id="eme">
        <label>Código (vacío: nueva) <input name="Codigo" type="number" /></label><button type="button">Cargar</button>
        <label>Sector <select name="Sector" data-numero><option></option></select></label>
        <label>Pregunta 1 <textarea name="pregunta1"></textarea></label>
        <label>Pregunta 2 <textarea name="pregunta2"></textarea></label>
        <p class="error"></p><button>Guardar</button>
    </form>
    <h3>Quitar una acción</h3>
    <form id="drop">
        <label>Código de la acción <input name="item" type="number" min="1" max="32767" required /></label>
        <p class="error"></p><button>Quitar</button>
    </form>
</asp:Content>
<asp:Content ContentPlaceHolderID="scripts" runat="server">
    <script>
        var P = 'OpcionCalculadora.aspx', exe = document.forms.exe, eme = document.forms.eme;
        function msj(f, t) { f.querySelector('.error').textContent = t; }
        function enviar(f, hacer) {
            f.onsubmit = function (e) { e.preventDefault(); msj(f, ''); hacer(formulario(f)).catch(function (x) { msj(f, x.message); }); };
        }
        function boton(f, i, hacer) { f.querySelectorAll('button[type=button]')[i].onclick = hacer; }
        handler('OpcionCalculadoraHandler', 'ObtenerCombos').then(function (r) {
            ['tipoRegulacion', 'tipoOrdenamiento', 'tipoAIR', 'tipoAccion'].forEach(function (n) {
                opciones(document.forms.calc.elements['T' + n.slice(1)], r[n], 'value', 'Descripcion');
            });
        });
        handler('EmergenciaHandler', 'ObtenerCombos').then(function (r) { opciones(eme.elements.Sector, r.list, 'Id', 'Nombre'); });
        enviar(document.forms.calc, function (o) {
            o.CodigoAnteproyecto = Number(param('id'));
            return llamar(P, 'GuardarCalculadora', { item: o }).then(function (r) { msj(calc, r.Mensaje || 'Guardado con el código ' + r.Codigo); });
        });
        function cargarExencion(id) {
            return handler('ExencionHandler', 'ObtenerExencion', { id: id }).then(function (r) {
                llenar(exe, r.valores); exe.elements.Codigo.value = r.valores.codigo || '';
                exe.elements.autorizado.checked = r.valores.autorizado;
                ligas.innerHTML = '';
                r.rutasArchivos.forEach(function (a) { var l = ligas.appendChild(document.createElement('li')).appendChild(document.createElement('a')); l.href = a.url; l.textContent = a.nombre; });
            });
        }
        boton(exe, 0, function () { cargarExencion(exe.elements.Codigo.value); });
        boton(exe, 1, function () {
            llamar(P, 'ActualizarEstatusExencion', { item: { Codigo: Number(exe.elements.Codigo.value), autorizado: exe.elements.autorizado.checked } })
                .then(function (r) { msj(exe, r.Mensaje || 'Estatus guardado'); });
        });
        enviar(exe, function (o) {
            return (docs.files.length ? subir(docs.files) : Promise.resolve({ token: '', listFiles: [] })).then(function (s) {
                return llamar(P, 'GuardarExencion', { item: o, token: s.token, listFiles: s.listFiles });
            }).then(function (r) {
                msj(exe, r.Mensaje || 'Guardada con el código ' + r.Codigo);
                if (!r.Mensaje) { docs.value = ''; return cargarExencion(r.Codigo); }
            });
        });
        function cargarEmergencia(id) { return handler('EmergenciaHandler', 'ObtenerEmergencia', { id: id }).then(function (r) { llenar(eme, r.data); }); }
        boton(eme, 0, function () { cargarEmergencia(eme.elements.Codigo.value); });
        enviar(eme, function (o) {
            return llamar(P, 'GuardarEmergencia', { item: o }).then(function (r) {
                msj(eme, r.Mensaje || 'Guardada con el código ' + r.Codigo);
                if (!r.Mensaje) return cargarEmergencia(r.Codigo);
            });
        });
        enviar(drop, function (o) { return llamar(P, 'DropTablas', o).then(function (r) { msj(drop, r.Mensaje || 'Acción quitada'); }); });
    </script>
</asp:Content>
