/* mir.js: las llamadas de las páginas de MIR al servidor (fetch, sin bibliotecas). Cada una devuelve una Promise.
 *  llamar(pagina, metodo, datos)  POST JSON a pagina/metodo (un [WebMethod] de la página); datos = sus parámetros
 *      por nombre. Resuelve con la respuesta "d", ya pasada por JSON.parse si es texto JSON.
 *      llamar('Login.aspx', 'ValidarUsuario', {usuario: 'admin', password: 'x'}).then(r => r.Success)
 *  handler(nombre, metodo, args)  GET Handlers/nombre.ashx?method=metodo&args[k]=v; resuelve con el JSON.
 *      handler('SecretariaHandler', 'GetSecretaria', {id: 3}).then(s => s.nombre)
 *  subir(files, token)  sube los archivos (un FileList o arreglo de File) a Handlers/Subir.ashx, que los guarda en
 *      DocumentosTMP/{token}/; sin token crea uno. Resuelve con {token, listFiles: [[nombre], ...]}, lo que piden
 *      los Guardar que reciben (token, listFiles).
 *  formulario(f)  los campos con name del formulario f como objeto: checkbox -> bool, type=number o select con
 *      data-numero -> Number; los vacíos se omiten. llenar(f, objeto) pone los valores del objeto en esos campos.
 *  opciones(select, lista, valor, texto)  agrega un <option> por elemento de la lista. param(n)  ?n= de la dirección.
 *  Un error HTTP rechaza la Promise con un Error cuyo mensaje es el estado. */
(function (w) {
    function json(r) {
        if (!r.ok) throw new Error(r.status + ' ' + r.statusText);
        return r.text().then(function (t) { return t ? JSON.parse(t) : null; });
    }
    function parsear(x) {
        if (typeof x !== 'string') return x;
        try { return JSON.parse(x); } catch (e) { return x; }
    }
    w.llamar = function (pagina, metodo, datos) {
        return fetch(pagina + '/' + metodo, {
            method: 'POST', credentials: 'same-origin',
            headers: { 'Content-Type': 'application/json; charset=utf-8' },
            body: JSON.stringify(datos || {})
        }).then(json).then(function (r) { return r && typeof r === 'object' && 'd' in r ? parsear(r.d) : r; });
    };
    w.handler = function (nombre, metodo, args) {
        var q = 'method=' + encodeURIComponent(metodo);
        for (var k in (args || {})) q += '&' + encodeURIComponent('args[' + k + ']') + '=' + encodeURIComponent(args[k]);
        return fetch('Handlers/' + nombre + '.ashx?' + q, { credentials: 'same-origin' }).then(json);
    };
    w.subir = function (files, token) {
        var f = new FormData();
        f.append('token', token || (Date.now().toString(36) + Math.random().toString(36).slice(2, 10)));
        Array.prototype.forEach.call(files || [], function (a) { f.append('archivos', a, a.name); });
        return fetch('Handlers/Subir.ashx', { method: 'POST', body: f, credentials: 'same-origin' })
            .then(json).then(function (r) {
                if (!r.Success) throw new Error(r.Message);
                return { token: r.token, listFiles: r.archivos.map(function (n) { return [n]; }) };
            });
    };
    w.formulario = function (f) {
        var o = {};
        Array.prototype.forEach.call(f.elements, function (c) {
            if (!c.name || (c.value === '' && c.type !== 'checkbox')) return;
            o[c.name] = c.type === 'checkbox' ? c.checked : (c.type === 'number' || 'numero' in c.dataset) ? Number(c.value) : c.value;
        });
        return o;
    };
    w.llenar = function (f, o) {
        for (var k in o) {
            var c = f.elements[k];
            if (c && c.type === 'checkbox') c.checked = !!o[k];
            else if (c) c.value = o[k] == null ? '' : o[k];
        }
    };
    w.opciones = function (select, lista, valor, texto) {
        lista.forEach(function (x) { select.add(new Option(x[texto], x[valor])); });
    };
    w.param = function (n) { return new URLSearchParams(location.search).get(n); };
})(window);
