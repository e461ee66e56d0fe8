/*
 * Exercises anteproyectos, their dictamen edit page, their attached files and their public
 * comments. Files first go to Subir.ashx under a token; the save call then names the uploaded
 * files in listFiles, and Archivos reads what was stored for an anteproyecto back as name=content
 * pairs. All anteproyectos hang off one secretariat and dependency that Dependencia creates on
 * first use and every test then shares.
 */
namespace MIR.Tests;

public class AnteproyectosTests
{
    /// <summary>
    /// Eight hex digits of a new GUID keep names apart between runs so rows can be found by name.
    /// </summary>
    static string Unico(string n) => n + " " + Guid.NewGuid().ToString("N")[..8];

    // Una secretaría y su dependencia por corrida (el código de secretaría es un byte).
    static readonly Lazy<Task<short>> Dependencia = new(async () =>
    {
        // Lazy holds one task, so the first test that reads Value creates the records and every
        // later or concurrent reader awaits the same result.
        var m = await Mir.Admin();
        var sec = Unico("Sec AP");
        Assert.Equal("", (await m.Llamar("SecretariaEdit.aspx", "Guardar", new { item = new { Nombre = sec } })).GetProperty("Message").GetString());
        var dep = Unico("Dep AP");
        var codigoSecretaria = byte.Parse(Mir.Sql("SELECT codigo FROM secretaria WHERE nombre = :'v0'", sec));
        Assert.Equal("", (await m.Llamar("DependenciaEdit.aspx", "Guardar", new { item = new { Nombre = dep, CodigoSecretaria = codigoSecretaria } })).GetProperty("Mensaje").GetString());
        return short.Parse(Mir.Sql("SELECT codigo FROM dependencia WHERE nombre = :'v0'", dep));
    });

    static async Task<(string token, string[][] listFiles)> Subir(Mir m, params string[] nombres)
    {
        // Each file's content is contenido plus its name, so Archivos can tell which stored row
        // came from which upload.
        var forma = new MultipartFormDataContent { { new StringContent(Guid.NewGuid().ToString()), "token" } };
        foreach (var n in nombres) forma.Add(new ByteArrayContent(System.Text.Encoding.UTF8.GetBytes("contenido " + n)), "archivos", n);
        var r = await Mir.Json(await m.Http.PostAsync("Handlers/Subir.ashx", forma));
        // Token and names are taken from the handler's reply, and each name is wrapped in its own
        // one-element array, the shape listFiles takes.
        return (r.GetProperty("token").GetString(), r.GetProperty("archivos").EnumerateArray().Select(x => new[] { x.GetString() }).ToArray());
    }

    static async Task<JsonElement> Guardar(Mir m, string pagina, object item, params string[] archivos)
    {
        // With no file names nothing is uploaded and the page receives an empty token and an empty
        // list.
        var (token, listFiles) = archivos.Length > 0 ? await Subir(m, archivos) : ("", []);
        return await m.Llamar(pagina, "Guardar", new { item, token, listFiles });
    }

    static async Task<short> NuevoAnteproyecto(Mir m, params string[] archivos)
    {
        var r = await Guardar(m, "AnteproyectoEdit.aspx", new { Titulo = Unico("AP"), CodigoDependencia = await Dependencia.Value }, archivos);
        Assert.Equal("", r.GetProperty("Mensaje").GetString());
        return r.GetProperty("Codigo").GetInt16();
    }

    /// <summary>
    /// Joins every stored file as name=content in code order, separated by semicolons, e.g.
    /// a.txt=contenido a.txt;b.txt=contenido b.txt.
    /// </summary>
    static string Archivos(short codigo) =>
        Mir.Sql("SELECT string_agg(archivonombre || '=' || convert_from(archivo, 'UTF8'), ';' ORDER BY codigo) FROM archivoanteproyecto WHERE codigoanteproyecto = :'v0'", codigo.ToString());

    [Fact]
    public async Task Paginas_abren()
    {
        var m = await Mir.Admin();
        foreach (var p in new[] { "AnteproyectoList", "AnteproyectoEdit", "DictamenEdit", "ComentarioEdit", "ComentarioList" })
            Assert.Equal("", await m.Destino(p + ".aspx?id=1"));
    }

    [Fact]
    public async Task Anteproyecto_con_dos_documentos_y_estatus()
    {
        var m = await Mir.Admin();
        var codigo = await NuevoAnteproyecto(m, "a.txt", "b.txt");
        Assert.Equal("a.txt=contenido a.txt;b.txt=contenido b.txt", Archivos(codigo));

        var r = await m.Llamar("AnteproyectoEdit.aspx", "ActualizarEstatus", new { item = new { Codigo = codigo, Estatus = 2 } });
        Assert.Equal("", r.GetProperty("Mensaje").GetString());
        Assert.Equal("2", Mir.Sql("SELECT estatus FROM anteproyecto WHERE codigo = :'v0'", codigo.ToString()));
        // Code 0 stands for an anteproyecto that does not exist.
        r = await m.Llamar("AnteproyectoEdit.aspx", "ActualizarEstatus", new { item = new { Codigo = 0, Estatus = 2 } });
        Assert.Equal("El anteproyecto no existe", r.GetProperty("Mensaje").GetString());
    }

    [Fact]
    public async Task Anteproyecto_sin_titulo_o_dependencia()
    {
        var m = await Mir.Admin();
        var r = await Guardar(m, "AnteproyectoEdit.aspx", new { Titulo = "", CodigoDependencia = await Dependencia.Value });
        Assert.Equal("El título del anteproyecto es obligatorio", r.GetProperty("Mensaje").GetString());
        // DictamenEdit.aspx applies the same dependency check, so a title alone is refused.
        r = await Guardar(m, "DictamenEdit.aspx", new { Titulo = "x" });
        Assert.Equal("Seleccione la dependencia", r.GetProperty("Mensaje").GetString());
    }

    [Fact]
    public async Task Dictamen_actualiza_y_agrega_documentos()
    {
        var m = await Mir.Admin();
        var codigo = await NuevoAnteproyecto(m, "a.txt");
        var titulo = Unico("Dictamen");
        // Saving through DictamenEdit.aspx with the existing code updates the title and appends d1
        // and d2 after a.txt rather than replacing it.
        var r = await Guardar(m, "DictamenEdit.aspx", new { Codigo = codigo, Titulo = titulo, CodigoDependencia = await Dependencia.Value }, "d1.txt", "d2.txt");
        Assert.Equal(codigo, r.GetProperty("Codigo").GetInt16());
        Assert.Equal(titulo, Mir.Sql("SELECT titulo FROM anteproyecto WHERE codigo = :'v0'", codigo.ToString()));
        Assert.Equal("a.txt=contenido a.txt;d1.txt=contenido d1.txt;d2.txt=contenido d2.txt", Archivos(codigo));
    }

    [Fact]
    public async Task Comentarios_publicar_y_lista()
    {
        var m = await Mir.Admin();
        var codigo = await NuevoAnteproyecto(m);
        // En la carpeta hay otro archivo que la lista no nombra: se guarda sólo c.txt.
        var (token, _) = await Subir(m, "c.txt", "otro.txt");
        var item = new { CodigoAnteproyecto = codigo, Remitente = "Ana", Comentarios = "Uno" };
        // ComentarioEdit.aspx answers with a bare string, where empty means saved.
        Assert.Equal("", (await m.Llamar("ComentarioEdit.aspx", "Guardar", new { item, token, listFiles = new[] { new[] { "c.txt" } } })).GetString());
        Assert.Equal("", (await Guardar(m, "ComentarioEdit.aspx", new { CodigoAnteproyecto = codigo, Remitente = "Beto", Comentarios = "Dos" })).GetString());
        Assert.Equal("El remitente es obligatorio",
            (await Guardar(m, "ComentarioEdit.aspx", new { CodigoAnteproyecto = codigo, Remitente = "", Comentarios = "Tres" })).GetString());
        // Consecutivo counts from 1 within the anteproyecto, and both comments get tipo 1.
        Assert.Equal("1 Ana 1;2 Beto 1", Mir.Sql("SELECT string_agg(consecutivo || ' ' || remitente || ' ' || tipo, ';' ORDER BY consecutivo) FROM anteproyectocomentario WHERE codigoanteproyecto = :'v0'", codigo.ToString()));

        // Actualizar on consecutivo 2 publishes Beto's comment; a consecutivo never assigned
        // returns the not-found message.
        Assert.Equal("", (await m.Llamar("ComentarioEdit.aspx", "Actualizar", new { codigoAnteproyecto = codigo, consecutivo = 2 })).GetString());
        Assert.Equal("El comentario no existe", (await m.Llamar("ComentarioEdit.aspx", "Actualizar", new { codigoAnteproyecto = codigo, consecutivo = 9 })).GetString());

        var lista = await m.Handler("ComentarioHandler", "GetComentariosAnteproyecto", new { id = codigo });
        Assert.StartsWith("AP ", lista.GetProperty("titulo").GetString());
        var c = lista.GetProperty("data").EnumerateArray().ToList();
        // Only Beto's comment went through Actualizar, so only it shows as Publicado.
        Assert.Equal(["Ana AIR No publicado", "Beto AIR Publicado"], c.Select(x => $"{x.GetProperty("Remitente")} {x.GetProperty("Tipo")} {x.GetProperty("Estatus")}"));
        // Ana's comment links to c.txt and downloads its content, while Beto's, saved without
        // files, has an empty URL.
        Assert.Equal("contenido c.txt", await m.Http.GetStringAsync(c[0].GetProperty("URL").GetString()));
        Assert.Equal("", c[1].GetProperty("URL").GetString());
    }
}
