/*
 * Covers the impact calculator page and the questionnaires linked to an anteproyecto: exemptions,
 * emergencies, and three questionnaire pages that also keep a table of proposed actions. Saves go
 * through page methods with an item, an upload token and a file list built by Subir and Guardar,
 * and results are read back through handlers or SQL. Several tests repeat a call from a Mir with
 * no session and expect Mir.Expiro with nothing changed. The dependency comes from a Lazy task
 * created once and awaited by every test that needs an anteproyecto.
 */
namespace MIR.Tests;

public class CuestionariosTests
{
    const string Calc = "OpcionCalculadora.aspx";
    static string Unico(string n) => n + " " + Guid.NewGuid().ToString("N")[..8];

    // Una secretaría y su dependencia por corrida (el código de secretaría es un byte).
    static readonly Lazy<Task<short>> Dependencia = new(async () =>
    {
        // The saves here are not asserted; if one fails, the query after it finds nothing and
        // byte.Parse or short.Parse throws.
        var m = await Mir.Admin();
        var sec = Unico("Sec Cu");
        await m.Llamar("SecretariaEdit.aspx", "Guardar", new { item = new { Nombre = sec } });
        var dep = Unico("Dep Cu");
        await m.Llamar("DependenciaEdit.aspx", "Guardar", new { item = new { Nombre = dep, CodigoSecretaria = byte.Parse(Mir.Sql("SELECT codigo FROM secretaria WHERE nombre = :'v0'", sec)) } });
        return short.Parse(Mir.Sql("SELECT codigo FROM dependencia WHERE nombre = :'v0'", dep));
    });

    /// <summary>
    /// Saves an anteproyecto with a unique title and no files and returns the code from the
    /// response.
    /// </summary>
    static async Task<short> Anteproyecto(Mir m)
    {
        var r = await m.Llamar("AnteproyectoEdit.aspx", "Guardar", new { item = new { Titulo = Unico("AP Cu"), CodigoDependencia = await Dependencia.Value }, token = "", listFiles = Array.Empty<string[]>() });
        return r.GetProperty("Codigo").GetInt16();
    }

    static async Task<(string token, string[][] listFiles)> Subir(Mir m, params string[] nombres)
    {
        // With no names nothing is posted, and the empty token and list tell the page there are no
        // files.
        if (nombres.Length == 0) return ("", []);
        var forma = new MultipartFormDataContent { { new StringContent(Guid.NewGuid().ToString()), "token" } };
        // Each file holds doc plus its name, which the download checks compare against.
        foreach (var n in nombres) forma.Add(new ByteArrayContent(System.Text.Encoding.UTF8.GetBytes("doc " + n)), "archivos", n);
        var r = await Mir.Json(await m.Http.PostAsync("Handlers/Subir.ashx", forma));
        return (r.GetProperty("token").GetString(), r.GetProperty("archivos").EnumerateArray().Select(x => new[] { x.GetString() }).ToArray());
    }

    static async Task<JsonElement> Guardar(Mir m, string pagina, string metodo, object item, params string[] archivos)
    {
        var (token, listFiles) = await Subir(m, archivos);
        return await m.Llamar(pagina, metodo, new { item, token, listFiles });
    }

    static string Mensaje(JsonElement r) => r.GetProperty("Mensaje").GetString();

    [Fact]
    public async Task Paginas_abren()
    {
        var m = await Mir.Admin();
        foreach (var p in new[] { Calc, "CuestionarioAltoImpacto.aspx", "CuestionarioImpactoMedio.aspx", "CuestionarioEmergencia.aspx", "ExencionList.aspx" })
            Assert.Equal("", await m.Destino(p + "?id=1"));
    }

    [Fact]
    public async Task Calculadora()
    {
        var m = await Mir.Admin();
        var combos = await m.Handler("OpcionCalculadoraHandler", "ObtenerCombos");
        Assert.Contains(combos.GetProperty("tipoAIR").EnumerateArray(), x => x.GetProperty("Descripcion").GetString() == "Exención");
        // All four combos must offer more than one option.
        Assert.Equal(4, new[] { "tipoRegulacion", "tipoOrdenamiento", "tipoAIR", "tipoAccion" }.Count(n => combos.GetProperty(n).GetArrayLength() > 1));
        var ap = await Anteproyecto(m);
        // Two saves differing only in TipoAccion; each returned Codigo must point to a
        // calculadoraimpacto row holding this anteproyecto and the action sent.
        foreach (var accion in new[] { 1, 3 })
        {
            var r = await m.Llamar(Calc, "GuardarCalculadora", new { item = new { CodigoAnteproyecto = ap, TipoRegulacion = 2, TipoOrdenamiento = 1, TipoAIR = 4, TipoAccion = accion } });
            Assert.Equal("", Mensaje(r));
            Assert.Equal(ap + "|" + accion, Mir.Sql("SELECT codigoanteproyecto || '|' || tipoaccion FROM calculadoraimpacto WHERE codigo = :'v0'", r.GetProperty("Codigo").ToString()));
        }
        // Without TipoAccion the save is refused.
        var e = await m.Llamar(Calc, "GuardarCalculadora", new { item = new { CodigoAnteproyecto = ap, TipoRegulacion = 2, TipoOrdenamiento = 1, TipoAIR = 4 } });
        Assert.Equal("Seleccione el tipo de acción", Mensaje(e));
    }

    /// <summary>
    /// Fetches an exemption by the JsonElement code taken straight from a save response.
    /// </summary>
    static Task<JsonElement> Exencion(Mir m, JsonElement codigo) => m.Handler("ExencionHandler", "ObtenerExencion", new { id = codigo });

    [Fact]
    public async Task Exencion_con_documentos_y_estatus()
    {
        var m = await Mir.Admin();
        // pregunta1 is required, and the exemption itself needs no anteproyecto.
        Assert.Equal("Responda la pregunta 1", Mensaje(await Guardar(m, Calc, "GuardarExencion", new { pregunta2 = "x" })));
        var r = await Guardar(m, Calc, "GuardarExencion", new { pregunta1 = "Sí", pregunta2 = "Dos", publicacion = true }, "a.txt", "b.txt");
        // A second exemption, used later to show that a lookup by code returns its own row.
        var otra = await Guardar(m, Calc, "GuardarExencion", new { pregunta1 = "Otra" });
        var codigo = r.GetProperty("Codigo");
        // Un documento del mismo nombre reemplaza al anterior.
        await Guardar(m, Calc, "GuardarExencion", new { Codigo = codigo, pregunta1 = "Sí", pregunta2 = "Dos", publicacion = true }, "a.txt");
        var x = await Exencion(m, codigo);
        // JsonElement.ToString renders booleans as True and False, so publicacion saved as true
        // and autorizado never set read True and False.
        Assert.Equal("Sí|Dos|True|False", string.Join("|", new[] { "pregunta1", "pregunta2", "publicacion", "autorizado" }.Select(k => x.GetProperty("valores").GetProperty(k).ToString())));
        var ligas = x.GetProperty("rutasArchivos").EnumerateArray().ToDictionary(a => a.GetProperty("nombre").GetString(), a => a.GetProperty("url").GetString());
        // ToDictionary would throw on a repeated name, so this also shows the resent a.txt left a
        // single entry.
        Assert.Equal(["a.txt", "b.txt"], ligas.Keys.Order());
        Assert.Equal("doc b.txt", await m.Http.GetStringAsync(ligas["b.txt"]));
        Assert.Equal("Otra", (await Exencion(m, otra.GetProperty("Codigo"))).GetProperty("valores").GetProperty("pregunta1").GetString());
        // Dos documentos guardados con el mismo nombre: el handler contesta con uno.
        Mir.Sql("INSERT INTO archivoexencion (codigoexencion, archivonombre, archivo) VALUES (:'v0', 'b.txt', 'otro')", codigo.ToString());
        // The row is inserted with SQL because the page replaces a same-named file; the reply
        // still holds 2 entries.
        Assert.Equal(2, (await Exencion(m, codigo)).GetProperty("rutasArchivos").GetArrayLength());

        // Without a session the status change returns Mir.Expiro and autorizado stays false; with
        // one it turns true, and code 0 finds no exemption.
        Assert.Equal(Mir.Expiro, Mensaje(await new Mir().Llamar(Calc, "ActualizarEstatusExencion", new { item = new { Codigo = codigo, autorizado = true } })));
        Assert.False((await Exencion(m, codigo)).GetProperty("valores").GetProperty("autorizado").GetBoolean());
        Assert.Equal("", Mensaje(await m.Llamar(Calc, "ActualizarEstatusExencion", new { item = new { Codigo = codigo, autorizado = true } })));
        Assert.True((await Exencion(m, codigo)).GetProperty("valores").GetProperty("autorizado").GetBoolean());
        Assert.Equal("La exención no existe", Mensaje(await m.Llamar(Calc, "ActualizarEstatusExencion", new { item = new { Codigo = 0, autorizado = true } })));
    }

    [Fact]
    public async Task Emergencia()
    {
        var m = await Mir.Admin();
        var sectores = (await m.Handler("EmergenciaHandler", "ObtenerCombos")).GetProperty("list");
        // Sector 1 must be listed under the name Salud.
        Assert.Contains(sectores.EnumerateArray(), s => s.GetProperty("Id").GetInt32() == 1 && s.GetProperty("Nombre").GetString() == "Salud");
        foreach (var sector in new[] { 1, 5 })
        {
            var r = await m.Llamar(Calc, "GuardarEmergencia", new { item = new { pregunta1 = "P" + sector, pregunta2 = "Q", Sector = sector } });
            Assert.Equal("", Mensaje(r));
            var d = (await m.Handler("EmergenciaHandler", "ObtenerEmergencia", new { id = r.GetProperty("Codigo") })).GetProperty("data");
            // Each emergency is read back by its code, and the sector prints as its number.
            Assert.Equal("P" + sector + "|" + sector, d.GetProperty("pregunta1").GetString() + "|" + d.GetProperty("Sector"));
        }
        Assert.Equal("Seleccione el sector", Mensaje(await m.Llamar(Calc, "GuardarEmergencia", new { item = new { pregunta1 = "P" } })));
        // A unique pregunta1 lets the query confirm that the save without a session wrote nothing.
        var anonima = Unico("Sin sesión");
        Assert.Equal(Mir.Expiro, Mensaje(await new Mir().Llamar(Calc, "GuardarEmergencia", new { item = new { pregunta1 = anonima, Sector = 1 } })));
        Assert.Equal("", Mir.Sql("SELECT codigo FROM emergencia WHERE pregunta1 = :'v0'", anonima));
    }

    /// <summary>
    /// The handler method is ObtenerAccionRegulacionPropuestas followed by the questionnaire's list
    /// suffix, e.g. ObtenerAccionRegulacionPropuestasAltoImpacto.
    /// </summary>
    static async Task<JsonElement[]> Acciones(Mir m, string lista, int id) =>
        (await m.Handler("AccionRegulacionPropuestaHandler", "ObtenerAccionRegulacionPropuestas" + lista, new { id })).GetProperty("data").EnumerateArray().ToArray();

    /// <summary>
    /// Each row gives the page, the table suffix used in archivo&lt;tabla&gt; and
    /// codigorespuesta&lt;tabla&gt;, the key field that ties action rows to the questionnaire, and
    /// the handler suffix.
    /// </summary>
    [Theory]
    [InlineData("CuestionarioAltoImpacto", "altoimpacto", "CodigoCuestionarioAltoimpacto", "AltoImpacto")]
    [InlineData("CuestionarioImpactoMedio", "impactomedio", "CodigoCuestionarioModeradoImpacto", "ModeradoImpacto")]
    [InlineData("CuestionarioEmergencia", "emergencia", "CodigoCuestionarioEmergencia", "Emergencia")]
    public async Task Cuestionario_con_documentos_y_acciones(string pagina, string tabla, string llave, string lista)
    {
        var m = await Mir.Admin();
        pagina += ".aspx";
        var ap = await Anteproyecto(m);
        // Codigo 0 without an anteproyecto is refused.
        Assert.Equal("Seleccione el anteproyecto", Mensaje(await Guardar(m, pagina, "Guardar", new { Codigo = 0 })));
        var r = await Guardar(m, pagina, "Guardar", new { Codigo = 0, CodigoAnteproyecto = ap }, "a.txt", "b.txt");
        Assert.Equal("", Mensaje(r));
        var codigo = r.GetProperty("Codigo").GetInt32();
        // Saving again with the returned code keeps that code, and with no new files the stored
        // count stays at the 2 from the first save.
        Assert.Equal(codigo, (await Guardar(m, pagina, "Guardar", new { Codigo = codigo, CodigoAnteproyecto = ap })).GetProperty("Codigo").GetInt32());
        Assert.Equal("2", Mir.Sql($"SELECT count(*) FROM archivo{tabla} WHERE codigorespuesta{tabla} = :'v0'", codigo.ToString()));

        // Builds one action row tied to the questionnaire through its own key field.
        Dictionary<string, object> Fila(string accion, string tramite) => new() { [llave] = codigo, ["Accion"] = accion, ["NombredelTramite"] = tramite, ["Plazo"] = "10 días" };
        // A row with an empty tramite name is refused.
        Assert.Equal("La acción y el nombre del trámite son obligatorios", Mensaje(await m.Llamar(pagina, "GuardarTablas", new { item = new[] { Fila("A", "") } })));
        Assert.Equal("", Mensaje(await m.Llamar(pagina, "GuardarTablas", new { item = new[] { Fila("Crear", "T1"), Fila("Quitar", "T2") } })));
        var filas = await Acciones(m, lista, codigo);
        Assert.Equal(["Crear|T1|10 días", "Quitar|T2|10 días"], filas.Select(f => f.GetProperty("Accion") + "|" + f.GetProperty("NombredelTramite") + "|" + f.GetProperty("Plazo")));
        // Every returned row carries the questionnaire's code under its key field.
        Assert.All(filas, f => Assert.Equal(codigo, f.GetProperty(llave).GetInt32()));

        // DropTablas (en la calculadora) quita la acción que nombra; sin sesión, ninguna.
        Assert.Equal(Mir.Expiro, Mensaje(await new Mir().Llamar(Calc, "DropTablas", new { item = filas[0].GetProperty("Codigo") })));
        // DropTablas on the calculator page serves all three questionnaires; after it only T2 is
        // left, and dropping the same code again reports the action missing.
        Assert.Equal("", Mensaje(await m.Llamar(Calc, "DropTablas", new { item = filas[0].GetProperty("Codigo") })));
        Assert.Equal(["T2"], (await Acciones(m, lista, codigo)).Select(f => f.GetProperty("NombredelTramite").GetString()));
        Assert.Equal("La acción no existe", Mensaje(await m.Llamar(Calc, "DropTablas", new { item = filas[0].GetProperty("Codigo") })));
    }

    [Fact]
    public async Task Emergencia_carga_sus_respuestas_y_documentos()
    {
        var m = await Mir.Admin();
        var ap = await Anteproyecto(m);
        // An anteproyecto with no emergency questionnaire yields 0.
        Assert.Equal(0, (await m.Handler("EmergenciaHandler", "ObtenerIdEmergencia", new { id = ap })).GetProperty("data").GetInt32());
        var r = await Guardar(m, "CuestionarioEmergencia.aspx", "Guardar", new { CodigoAnteproyecto = ap, pregunta1 = "Uno", pregunta13 = "Trece", pregunta27 = "Veintisiete" }, "a.txt", "b.txt");
        var codigo = r.GetProperty("Codigo").GetInt32();
        Assert.Equal(codigo, (await m.Handler("EmergenciaHandler", "ObtenerIdEmergencia", new { id = ap })).GetProperty("data").GetInt32());
        // Un nombre guardado que sale de la carpeta no se escribe; uno repetido no rompe la respuesta.
        var fuera = Guid.NewGuid().ToString("N") + ".txt";
        Mir.Sql("INSERT INTO archivoemergencia (codigorespuestaemergencia, archivonombre, archivo) VALUES (:'v0', :'v1', 'x'), (:'v0', 'a.txt', 'doc a.txt')", codigo.ToString(), "../" + fuera);

        var x = await m.Handler("EmergenciaHandler", "ObtenerRespuestasEmergencia", new { id = ap });
        var d = x.GetProperty("couchDatos");
        // Unanswered questions such as pregunta2 print as empty.
        Assert.Equal($"{codigo}|Uno|Trece|Veintisiete|", $"{d.GetProperty("Codigo")}|{d.GetProperty("pregunta1")}|{d.GetProperty("pregunta13")}|{d.GetProperty("pregunta27")}|{d.GetProperty("pregunta2")}");
        // ToDictionary would throw on a repeated key, so the reply lists each name once and leaves
        // out the ../ name.
        var ligas = x.GetProperty("files").EnumerateArray().ToDictionary(a => a.GetProperty("key").GetString(), a => a.GetProperty("value").GetString());
        Assert.Equal(["a.txt", "b.txt"], ligas.Keys.Order());
        Assert.Equal("doc a.txt", await m.Http.GetStringAsync(ligas["a.txt"]));
        // One level up from its folder the ../ name would land directly in DocumentosTMP, so no
        // file there shows the write was skipped.
        Assert.False(File.Exists(Path.Combine(Mir.Sitio, "DocumentosTMP", fuera)));
    }
}
