/*
 * Drives the AIR workflow through the AIRList.aspx page methods and checks each outcome in the
 * database. Nuevo builds every case from scratch: two users, a dependency naming them as titular
 * and enlace, an anteproyecto of that dependency and an AIR on it. The tests then send Caso.Item,
 * often with extra dates and day counts, to one action after another and read the stored row back
 * with Fila. Each Mir keeps its own login, so the client that sends an action decides which
 * permission message comes back. One test briefly reassigns the shared UMR record and restores it
 * in a finally block.
 */
namespace MIR.Tests;

public class AIRTests
{
    /// <summary>
    /// Read once, so every date built from it is offset from the same instant and the day counts
    /// the server derives from several dates stay consistent within a test.
    /// </summary>
    static readonly DateTime Base = DateTime.Now;
    /// <summary>
    /// Date the given number of days before Base, in the sortable "s" format (yyyy-MM-ddTHH:mm:ss)
    /// that the actions accept as a date string; Hace(7) is seven days back.
    /// </summary>
    static string Hace(double dias) => Base.AddDays(-dias).ToString("s");
    /// <summary>
    /// Reads the named columns of one AIR row; Mir.Sql returns them joined by "|", with a true
    /// boolean as t, which is the shape of every expected string in these tests.
    /// </summary>
    static string Fila(int air, string columnas) => Mir.Sql($"SELECT {columnas} FROM air WHERE codigo = :'v0'", air.ToString());

    record Caso(Mir Admin, Mir Titular, Mir Enlace, short Dependencia, short Anteproyecto, int Air)
    {
        /// <summary>
        /// Smallest body an AIR action accepts: the row's code, its anteproyecto, the procedure
        /// type and the UsuarioActual value the permission checks read. Each call returns a new
        /// dictionary, so a test can add date and day keys without affecting other calls.
        /// </summary>
        public Dictionary<string, object> Item(short tipo = 1, short usuario = 3) =>
            new() { ["Codigo"] = Air, ["CodigoAnteproyecto"] = Anteproyecto, ["TipoTramite"] = tipo, ["UsuarioActual"] = usuario };
    }

    /// <summary>
    /// Creates a user through the admin session and logs a fresh client in as that user with the
    /// password clave, failing the test if the login is refused; returns the session and the user's
    /// code.
    /// </summary>
    static async Task<(Mir M, short Codigo)> Usuario(Mir admin)
    {
        var (login, codigo) = await admin.NuevoUsuario();
        var m = new Mir();
        Assert.True(await m.Entrar(login, "clave"));
        return (m, codigo);
    }

    // Una dependencia nueva con su titular y su enlace, un anteproyecto suyo y un AIR de él.
    static async Task<Caso> Nuevo(short tipo = 1)
    {
        var admin = await Mir.Admin();
        const string sec = "Secretaría de pruebas AIR";
        // The secretariat is looked up by name and created only when the query returns nothing, so
        // repeated cases reuse it.
        if (Mir.Sql("SELECT codigo FROM secretaria WHERE nombre = :'v0'", sec) == "")
            await admin.Llamar("SecretariaEdit.aspx", "Guardar", new { item = new { Nombre = sec } });
        var (titular, enlace) = (await Usuario(admin), await Usuario(admin));
        var nombre = "AIR " + Guid.NewGuid().ToString("N")[..10];
        // Ten hex digits of a new GUID make the dependency name unique so its code can be found by
        // name afterwards; min(codigo) yields a single value even if the secretariat name occurs
        // more than once.
        var r = await admin.Llamar("DependenciaEdit.aspx", "Guardar", new { item = new { Nombre = nombre,
            CodigoSecretaria = byte.Parse(Mir.Sql("SELECT min(codigo) FROM secretaria WHERE nombre = :'v0'", sec)),
            CodigoUsuarioTitular = titular.Codigo, CodigoUsuarioEnlace = enlace.Codigo } });
        Assert.Equal("", r.GetProperty("Mensaje").GetString());
        var dep = short.Parse(Mir.Sql("SELECT codigo FROM dependencia WHERE nombre = :'v0'", nombre));
        // The anteproyecto is saved with an empty token and file list, so no upload is needed; its
        // code comes back in the response.
        r = await admin.Llamar("AnteproyectoEdit.aspx", "Guardar", new { item = new { Titulo = nombre, CodigoDependencia = dep }, token = "", listFiles = Array.Empty<string[]>() });
        var ant = r.GetProperty("Codigo").GetInt16();
        return new Caso(admin, titular.M, enlace.M, dep, ant, await NuevoAir(admin, ant, tipo));
    }

    static async Task<int> NuevoAir(Mir m, short ant, short tipo)
    {
        // A save without Estatus must return the status prompt; the second save, with
        // UsuarioActual 3 and Estatus 4, must succeed.
        Assert.Equal("Seleccione el estatus del AIR", await Accion(m, "Guardar", new { CodigoAnteproyecto = ant, TipoTramite = tipo }));
        Assert.Equal("", await Accion(m, "Guardar", new { CodigoAnteproyecto = ant, TipoTramite = tipo, UsuarioActual = 3, Estatus = 4 }));
        // Only msj is read from the response, so the new AIR is taken as the highest code for this
        // anteproyecto; this holds while no other AIR is added to it in between.
        return int.Parse(Mir.Sql("SELECT max(codigo) FROM air WHERE codigoanteproyecto = :'v0'", ant.ToString()));
    }

    // Como subir(): el token de un archivo que dice "hola".
    static async Task<string> Subir(Mir m, string nombre)
    {
        var token = Guid.NewGuid().ToString();
        // Posts one file holding the four bytes of hola under a new token; the reply is parsed but
        // not used, and awaiting it ensures the upload finished before the token goes into a save.
        await Mir.Json(await m.Http.PostAsync("Handlers/Subir.ashx", new MultipartFormDataContent {
            { new StringContent(token), "token" }, { new ByteArrayContent("hola"u8.ToArray()), "archivos", nombre } }));
        return token;
    }

    /// <summary>
    /// Every AIR action goes through AIRList.aspx with the body wrapped as item and reports in msj,
    /// where an empty string means success.
    /// </summary>
    static async Task<string> Accion(Mir m, string metodo, object item) =>
        (await m.Llamar("AIRList.aspx", metodo, new { item })).GetProperty("msj").GetString();

    [Fact]
    public async Task Curso_ordinario_guarda_estatus_y_dias()
    {
        var c = await Nuevo();
        // A new AIR holds the status, type and current user that NuevoAir sent: 4, 1 and 3.
        Assert.Equal("4|1|3", Fila(c.Air, "estatus, tipotramite, usuarioactual"));
        var item = c.Item();
        Assert.Equal("", await Accion(c.Enlace, "AIRValidacion", item));
        // The first validation with no dates stores FechaCreacion and leaves all three day
        // counters at 0.
        Assert.Equal("4|t|0|0|0", Fila(c.Air, "estatus, fechacreacion IS NOT NULL, diascreaciontranscurridos, diasvalidaciontranscurridos, diasdictamentranscurridos"));
        item["FechaCreacion"] = Hace(7); item["DiasValidacionTranscurridos"] = 2; item["DiasDictamenTranscurridos"] = 1;
        // Created 7 days ago with 2 validation days and 1 dictamen day already counted: the
        // expected 4 below equals 7 − 2 − 1.
        Assert.Equal("", await Accion(c.Enlace, "AIRValidacion", item));
        Assert.Equal("4|4", Fila(c.Air, "estatus, diascreaciontranscurridos"));
        item["FechaPublicacionDOF"] = Hace(10);
        // The item keeps every key set above; FechaPublicacionDOF 10 days back gives 10
        // questionnaire days and moves the status from 4 to 2.
        Assert.Equal("", await Accion(c.Enlace, "AIRProcesoDictamen", item));
        Assert.Equal("2|10", Fila(c.Air, "estatus, diascuestionariotranscurridos"));
        item["FechaDictaminar"] = Hace(5); item["FechaValidacion"] = Hace(8); item["DiasCreacionTranscurridos"] = 1; item["DiasValidacionTranscurridos"] = 1;
        // FechaValidacion 8 days back less 1 creation day and 1 validation day gives the expected
        // 6 dictamen days; the rejection sets status 3.
        Assert.Equal("", await Accion(c.Enlace, "AIRRechazado", item));
        Assert.Equal("3|6", Fila(c.Air, "estatus, diasdictamentranscurridos"));
        Assert.Equal("", await Accion(c.Enlace, "AIRProceso", item));
        Assert.Equal("5", Fila(c.Air, "estatus"));
        item["FechaDictaminar"] = Hace(4); item["FechaValidacion"] = Hace(6); item["DiasValidacionTranscurridos"] = 2;
        // Same rule with new dates: 6 days since FechaValidacion less 1 creation day and 2
        // validation days gives 3, the status becomes 6, and AIRConcluido then sets 7.
        Assert.Equal("", await Accion(c.Enlace, "AIRInformacion", item));
        Assert.Equal("6|3", Fila(c.Air, "estatus, diasdictamentranscurridos"));
        Assert.Equal("", await Accion(c.Enlace, "AIRConcluido", item));
        Assert.Equal("7", Fila(c.Air, "estatus"));
    }

    [Fact]
    public async Task Emergencia_la_dictamina_el_titular_no_el_enlace()
    {
        // Type 2 case; at validation 9 days since FechaCreacion less 2 validation days gives the
        // expected 7 creation days, and the enlace may still validate.
        var c = await Nuevo(2);
        var item = c.Item(2);
        item["FechaCreacion"] = Hace(9); item["DiasValidacionTranscurridos"] = 2;
        Assert.Equal("", await Accion(c.Enlace, "AIRValidacion", item));
        Assert.Equal("4|7", Fila(c.Air, "estatus, diascreaciontranscurridos"));
        item["FechaValidacion"] = Hace(4); item["DiasCreacionTranscurridos"] = 1;
        // For this type the enlace is refused at AIRProcesoDictamen while the titular of the
        // dependency may do it; 4 days since FechaValidacion less 1 creation day leaves the
        // expected 3 validation days.
        Assert.Equal("Solo Titular y UMAR tienen permiso de realizar esta acción", await Accion(c.Enlace, "AIRProcesoDictamen", item));
        Assert.Equal("", await Accion(c.Titular, "AIRProcesoDictamen", item));
        Assert.Equal("2|3|0", Fila(c.Air, "estatus, diasvalidaciontranscurridos, diasdictamentranscurridos"));
    }

    [Fact]
    public async Task Valida_el_titular_de_la_dependencia_y_da_por_validado_la_UMR()
    {
        // Two separate cases, so the titular of the second belongs to a different dependency than
        // the first AIR.
        var (c, otra) = (await Nuevo(), await Nuevo());
        Assert.Equal("", await Accion(c.Enlace, "AIRValidacion", c.Item(1, 3)));
        // UsuarioActual decides who may act: with 3 the enlace can validate, with 2 only the
        // titular of the same dependency or UMAR, and a titular of another dependency gets a
        // message of its own.
        Assert.Equal("Solo Titular y UMAR tienen permiso de realizar esta acción", await Accion(c.Enlace, "AIRValidacion", c.Item(1, 2)));
        Assert.Equal("Solo Titular de esta Dependencia y UMAR tienen permiso de realizar esta acción", await Accion(otra.Titular, "AIRValidacion", c.Item(1, 2)));
        var item = c.Item(1, 2);
        item["FechaCreacion"] = Hace(9); item["FechaValidacion"] = Hace(6); item["DiasCreacionTranscurridos"] = 1; item["DiasDictamenTranscurridos"] = 1;
        Assert.Equal("", await Accion(c.Titular, "AIRValidacion", item));
        // 4 validation days equal 6 days since FechaValidacion less 1 creation day and 1 dictamen
        // day; the titular's validation also stores a FechaDictaminar and keeps UsuarioActual 2 as
        // sent.
        Assert.Equal("4|2|4|t", Fila(c.Air, "estatus, usuarioactual, diasvalidaciontranscurridos, fechadictaminar IS NOT NULL"));
        item = c.Item(1, 1);
        item["FechaDictaminar"] = Hace(5); item["FechaValidacion"] = Hace(8); item["DiasCreacionTranscurridos"] = 1; item["DiasValidacionTranscurridos"] = 1;
        // AIRValidado is refused to the titular with UsuarioActual 1 and, on a copy of the item,
        // with 2; the copy leaves item itself at 1 for the later call.
        Assert.Equal("Solo la UMAR tiene permiso de realizar esta acción", await Accion(c.Titular, "AIRValidado", item));
        Assert.Equal("Solo la UMAR tiene permiso de realizar esta acción", await Accion(c.Titular, "AIRValidado", new Dictionary<string, object>(item) { ["UsuarioActual"] = 2 }));
        // La UMR (Codigo 1) es de todos: se deja la de antes.
        var antes = Mir.Sql("SELECT codigodependencia FROM dependenciaumr WHERE codigo = 1");
        // UMR.aspx reports in Message rather than Mensaje.
        async Task Umr(short dep) => Assert.Equal("", (await c.Admin.Llamar("UMR.aspx", "Guardar",
            new { item = new { Codigo = antes == "" ? 0 : 1, CodigoDependencia = dep } })).GetProperty("Message").GetString());
        // Making the other dependency the UMR lets its titular pass AIRValidado; the finally block
        // puts the earlier dependency back even when that assertion fails.
        await Umr(otra.Dependencia);
        try { Assert.Equal("", await Accion(otra.Titular, "AIRValidado", item)); }
        finally { if (antes != "") await Umr(short.Parse(antes)); }
        // The status becomes 1, the 6 dictamen days again equal 8 − 1 − 1, and the questionnaire
        // counter stays 0.
        Assert.Equal("1|6|0", Fila(c.Air, "estatus, diasdictamentranscurridos, diascuestionariotranscurridos"));
    }

    [Fact]
    public async Task Consulta_publica_y_fecha_del_DOF_solo_del_enlace()
    {
        var c = await Nuevo();
        var item = c.Item();
        Assert.Equal("Indique la fecha de la consulta pública", await Accion(c.Enlace, "GuardarConsultaPublica", item));
        // Dates go as plain yyyy-MM-dd strings and are read back from the database at midnight;
        // neither save changes the status from 4.
        item["FechaConsultaPublica"] = "2026-03-02";
        Assert.Equal("", await Accion(c.Enlace, "GuardarConsultaPublica", item));
        item["FechaPublicacionDOF"] = "2026-03-09";
        // GuardarFechaDof is limited to the enlace of this dependency, so the titular of the same
        // dependency is refused.
        Assert.Equal("Solo el Enlace de esta Dependencia tiene permiso de realizar esta acción", await Accion(c.Titular, "GuardarFechaDof", item));
        Assert.Equal("", await Accion(c.Enlace, "GuardarFechaDof", item));
        Assert.Equal("2026-03-02 00:00:00|2026-03-09 00:00:00|4", Fila(c.Air, "fechaconsultapublica, fechapublicaciondof, estatus"));
    }

    [Fact]
    public async Task Documentos_del_AIR()
    {
        var c = await Nuevo();
        // Without a token or any listed file the dictamen parcial is refused.
        var sin = await c.Admin.Llamar("AIRList.aspx", "GuardarDictamenParcial", new { item = c.Item(), token = "", listFilesDP = Array.Empty<string[]>() });
        Assert.Equal("Adjunte el dictamen parcial", sin.GetProperty("msj").GetString());
        // Each document kind has its own save method, its own file-list key and its own column
        // pair, archivonombre and archivo followed by the kind's suffix.
        foreach (var (metodo, lista, doc) in new[] { ("GuardarDictamenParcial", "listFilesDP", "dictamenparcial"),
            ("GuardarDictamenFinal", "listFilesDF", "dictamenfinal"), ("GuardarConstanciaPublicidad", "listFilesCP", "constanciapublicidad") })
        {
            // A dictionary carries the body because the file-list key changes per kind, which an
            // anonymous object cannot express.
            var datos = new Dictionary<string, object> { ["item"] = c.Item(), ["token"] = await Subir(c.Admin, doc + ".pdf"), [lista] = new[] { new[] { doc + ".pdf" } } };
            Assert.Equal("", (await c.Admin.Llamar("AIRList.aspx", metodo, datos)).GetProperty("msj").GetString());
            // convert_from turns the stored bytes back into text, so the saved file must read hola
            // under the uploaded name.
            Assert.Equal(doc + ".pdf|hola", Fila(c.Air, $"archivonombre{doc}, convert_from(archivo{doc}, 'UTF8')"));
        }
    }

    [Fact]
    public async Task Comentarios_de_los_AIR_del_anteproyecto()
    {
        var c = await Nuevo();
        // A second AIR on the same anteproyecto, so the comment list covers both.
        var otro = await NuevoAir(c.Admin, c.Anteproyecto, 1);
        Assert.Equal("", await Accion(c.Admin, "AIRConcluido", c.Item()));
        // A comment of a single space is treated as missing.
        Assert.Equal("El comentario es obligatorio", await Accion(c.Admin, "GuardarComentario", new { CodigoAIR = c.Air, Comentario = " " }));
        Assert.Equal("", await Accion(c.Admin, "GuardarComentario", new { CodigoAIR = c.Air, Comentario = "primero" }));
        Assert.Equal("", await Accion(c.Admin, "GuardarComentario", new { CodigoAIR = otro, Comentario = "segundo" }));
        // Asked by anteproyecto code, the handler returns each comment with the status text of its
        // AIR: Concluido for the closed one and Cálculo de fechas for the one still at its first
        // status.
        var data = (await c.Admin.Handler("ComentarioHandler", "ObtenerComentario", new { id = c.Anteproyecto })).GetProperty("data");
        Assert.Equal(["primero|Concluido", "segundo|Cálculo de fechas"],
            data.EnumerateArray().Select(x => x.GetProperty("Comentario").GetString() + "|" + x.GetProperty("estatus").GetString()));
    }

    [Fact]
    public async Task Actualizacion_periodica_se_guarda_cambia_estatus_y_se_une_al_AIR()
    {
        var c = await Nuevo();
        const string p = "ActualizacionPeriodicaEdit.aspx";
        var r = await c.Admin.Llamar(p, "Guardar", new { item = new { CodigoAnteproyecto = c.Anteproyecto }, token = "", listFiles = Array.Empty<string[]>() });
        // Without a description the periodic update is refused.
        Assert.Equal("La descripción es obligatoria", r.GetProperty("Mensaje").GetString());
        var token = await Subir(c.Admin, "a.pdf");
        r = await c.Admin.Llamar(p, "Guardar", new { item = new { CodigoAnteproyecto = c.Anteproyecto, Descripcion = "Revisión anual" }, token, listFiles = new[] { new[] { "a.pdf" } } });
        var codigo = r.GetProperty("Resultado").GetInt32();
        // The join checks that the file was stored with the update; length 4 is the byte count of
        // hola.
        Assert.Equal("Revisión anual|a.pdf|4", Mir.Sql("SELECT descripcion, archivonombre, length(archivo) FROM actualizacionperiodica a JOIN archivoactualizacion f ON f.codigoactualizacionperiodica = a.codigo WHERE a.codigo = :'v0'", codigo.ToString()));
        Assert.Equal("", (await c.Admin.Llamar(p, "ActualizarEstatus", new { item = new { Codigo = codigo, Estatus = 2 } })).GetProperty("Resultado").GetString());
        var air = new { item = new { Codigo = c.Air, CodigoAnteproyecto = c.Anteproyecto } };
        // Linking attaches the anteproyecto's unlinked updates to the AIR; a second call finds
        // none left, and the update keeps status 2 with the AIR's code.
        Assert.Equal("", (await c.Admin.Llamar(p, "ActualizarAirActualizacionPeriodica", air)).GetProperty("Resultado").GetString());
        Assert.Equal("El anteproyecto no tiene actualizaciones sin AIR", (await c.Admin.Llamar(p, "ActualizarAirActualizacionPeriodica", air)).GetProperty("Resultado").GetString());
        Assert.Equal($"2|{c.Air}", Mir.Sql("SELECT estatus, codigoair FROM actualizacionperiodica WHERE codigo = :'v0'", codigo.ToString()));
    }
}
