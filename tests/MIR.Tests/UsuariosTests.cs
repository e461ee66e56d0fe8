/*
 * Tests user administration end to end against the running site. An admin session from Mir creates
 * users through the Guardar method of UsuariosEdit.aspx and checks its validation messages. It
 * then sets menu permissions through UsuarioPermisosEditar.aspx, and a fresh session logged in as
 * the new user confirms that the menu and page access follow them. Database facts that no page
 * shows are read with Mir.Sql.
 */
using System.Text;

namespace MIR.Tests;

public class UsuariosTests
{
    /// <summary>
    /// Yields the "d" text: empty when saved, otherwise the validation message. Neither parses as
    /// JSON, so Mir.Llamar hands it back as a string element.
    /// </summary>
    static async Task<string> Guardar(Mir m, object usuario) =>
        (await m.Llamar("UsuariosEdit.aspx", "Guardar", new { usuario })).GetString();

    /// <summary>Los métodos UseHttpGet de UsuarioPermisosEditar: GET con Content-Type JSON; "d" es un texto JSON.</summary>
    static async Task<JsonElement> Get(Mir m, string metodo)
    {
        // The body is empty but still carries the JSON Content-Type header, which a bare GET would
        // not send.
        var q = new HttpRequestMessage(HttpMethod.Get, "UsuarioPermisosEditar.aspx/" + metodo) { Content = new StringContent("", Encoding.UTF8, "application/json") };
        // Parsed here rather than through Mir.Llamar, which only POSTs; GetString throws if "d" is
        // not a string.
        return JsonDocument.Parse((await Mir.Json(await m.Http.SendAsync(q))).GetProperty("d").GetString()).RootElement;
    }

    /// <summary>
    /// Returns the menu code as text, or "" when no menu row has that url.
    /// </summary>
    static string Menu(string url) => Mir.Sql("SELECT codigo FROM menu WHERE url = :'v0'", url);

    [Fact]
    public async Task Crear_usuario_y_entrar()
    {
        var admin = await Mir.Admin();
        var login = "u" + Guid.NewGuid().ToString("N")[..10];
        // Success is checked with a separate client that logs in with the new credentials.
        Assert.Equal("", await Guardar(admin, new { Nombre = "Ana", ApellidoPaterno = "López", ApellidoMaterno = "Ruiz", Login = login, Password = "Clave1!" }));
        var m = new Mir();
        Assert.True(await m.Entrar(login, "Clave1!"));
        // The menu handler reports the display name as the three name parts joined by spaces.
        Assert.Equal("Ana López Ruiz", (await m.Handler("ObtenerMenu", "ObtenerMenu")).GetProperty("Usuario").GetString());
    }

    [Fact]
    public async Task Usuario_campos_vacios_y_login_repetido()
    {
        var admin = await Mir.Admin();
        var (login, _) = await admin.NuevoUsuario();
        // A name of only spaces counts as missing.
        Assert.Equal("El nombre es obligatorio", await Guardar(admin, new { Nombre = " ", Login = "x" + login, Password = "a" }));
        Assert.Equal("El usuario es obligatorio", await Guardar(admin, new { Nombre = "N", Password = "a" }));
        Assert.Equal("La contraseña es obligatoria", await Guardar(admin, new { Nombre = "N", Login = "x" + login }));
        Assert.Equal("El usuario " + login + " ya existe", await Guardar(admin, new { Nombre = "N", Login = login, Password = "a" }));
        // None of the attempts using the "x" login were stored.
        Assert.Equal("", Mir.Sql("SELECT login FROM usuario WHERE login = :'v0'", "x" + login));
    }

    [Fact]
    public async Task Permisos_ida_y_vuelta()
    {
        var admin = await Mir.Admin();
        var (login, codigo) = await admin.NuevoUsuario("Beto");
        // short.Parse throws if any of these pages has no menu row.
        short sec = short.Parse(Menu("SecretariaList.aspx")), lis = short.Parse(Menu("UsuarioList.aspx")), car = short.Parse(Menu("CargoList.aspx"));
        var menu = (await Get(admin, "ObtenerMenu")).GetProperty("Menu").EnumerateArray().Select(x => x.GetProperty("Codigo").GetInt16()).ToList();
        // The admin's permission screen lists every menu row.
        Assert.Equal(Mir.Sql("SELECT count(*) FROM menu"), menu.Count.ToString());
        Assert.Contains(car, menu);

        object P(short menu, bool l, bool e) => new { CodigoUsuario = codigo, CodigoMenu = menu, Lectura = l, Escritura = e };
        await admin.Llamar("UsuarioPermisosEditar.aspx", "Guardar", new { permisos = new[] { P(sec, true, true), P(lis, true, false), P(car, false, true) } });
        var u = await Get(admin, "ObtenerUsuario?idUsuario=" + codigo);
        Assert.Equal("Beto", u.GetProperty("Nombre").GetString().Trim());
        // Both sides are sorted, so the order the site returns permissions in does not matter.
        Assert.Equal(new[] { $"{car}:False:True", $"{lis}:True:False", $"{sec}:True:True" }.Order(), u.GetProperty("Permisos").EnumerateArray()
            .Select(x => $"{x.GetProperty("CodigoMenu")}:{x.GetProperty("Lectura")}:{x.GetProperty("Escritura")}").Order());

        var m = new Mir();
        Assert.True(await m.Entrar(login, "clave"));
        var filas = (await m.Handler("ObtenerMenu", "ObtenerMenu")).GetProperty("MenuPrincipal").EnumerateArray().ToList();
        // Rows with a string Url are pages; the rest are their group headings.
        var paginas = filas.Where(x => x.GetProperty("Url").ValueKind == JsonValueKind.String).ToList();
        // The write-only menu is left out, so only the pages with read permission appear.
        Assert.Equal(["SecretariaList.aspx", "UsuarioList.aspx"], paginas.Select(x => x.GetProperty("Url").GetString()).Order());
        // Each page's Padre matches a heading's Orden one for one.
        Assert.Equal(paginas.Select(x => x.GetProperty("Padre").GetInt16()).Order(),
            filas.Except(paginas).Select(x => x.GetProperty("Orden").GetInt16()).Order());
        // "" means the page answered 200; a denied page redirects to default.aspx.
        Assert.Equal("", await m.Destino("SecretariaList.aspx"));
        Assert.EndsWith("default.aspx", await m.Destino("CargoList.aspx"));

        // Guardar otra vez reemplaza los permisos anteriores; un menú que no existe da un mensaje.
        await admin.Llamar("UsuarioPermisosEditar.aspx", "Guardar", new { permisos = new[] { P(car, true, false) } });
        Assert.Equal("", await m.Destino("CargoList.aspx"));
        Assert.EndsWith("default.aspx", await m.Destino("SecretariaList.aspx"));
        // short.MaxValue stands for a menu code that has no row.
        Assert.Equal("Ocurrió un error, intente de nuevo", (await admin.Llamar("UsuarioPermisosEditar.aspx", "Guardar",
            new { permisos = new[] { P(car, true, false), P(short.MaxValue, true, false) } })).GetProperty("Message").GetString());
    }
}
