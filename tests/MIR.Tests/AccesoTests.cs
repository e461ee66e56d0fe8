/*
 * Checks sign-in, page redirects and uploads against the running site through Mir clients. Destino
 * returns the page a request is sent on to, or an empty string when the page opens, which is how
 * each test tells allowed from redirected; a new Mir starts without a session.
 */
using System.Net;

namespace MIR.Tests;

public class AccesoTests
{
    [Fact]
    public async Task Entrar_y_contraseña_erronea()
    {
        Assert.True(await new Mir().Entrar("admin", "Mir2026!"));
        Assert.False(await new Mir().Entrar("admin", "otra"));
        Assert.False(await new Mir().Entrar("nadie", "Mir2026!"));
    }

    [Fact]
    public async Task Sin_sesion_va_a_Login()
    {
        // Without a session these protected pages redirect to Login.aspx, while Login.aspx itself
        // opens.
        Assert.Contains("Login.aspx", await new Mir().Destino("default.aspx"));
        Assert.Contains("Login.aspx", await new Mir().Destino("UsuarioList.aspx"));
        Assert.Equal("", await new Mir().Destino("Login.aspx"));
    }

    [Fact]
    public async Task Menu_del_usuario()
    {
        var m = await (await Mir.Admin()).Handler("ObtenerMenu", "ObtenerMenu");
        Assert.True(m.GetProperty("Success").GetBoolean(), m.ToString());
        Assert.Contains("Administrador", m.GetProperty("Usuario").GetString());
        var menu = m.GetProperty("MenuPrincipal").EnumerateArray().ToList();
        // UsuarioList.aspx must appear exactly once, and its Padre must equal the Orden of some
        // entry with no Url, the group it hangs under.
        var lista = menu.Single(x => x.GetProperty("Url").GetString() == "UsuarioList.aspx");
        Assert.Contains(menu, x => x.GetProperty("Url").ValueKind == JsonValueKind.Null
            && x.GetProperty("Orden").GetInt16() == lista.GetProperty("Padre").GetInt16());
    }

    [Fact]
    public async Task Sin_lectura_va_a_default()
    {
        var admin = await Mir.Admin();
        Assert.Equal("", await admin.Destino("UsuarioList.aspx"));
        var login = "p" + Guid.NewGuid().ToString("N")[..10];
        var nuevo = new { Nombre = "Prueba", ApellidoPaterno = "Sin", ApellidoMaterno = "Permisos", Login = login, Password = "Clave1!" };
        // UsuariosEdit.aspx answers with a bare string; empty means the user was created, and such
        // a user lacks read access to UsuarioList.aspx, so it is sent to default.aspx.
        Assert.Equal("", (await admin.Llamar("UsuariosEdit.aspx", "Guardar", new { usuario = nuevo })).GetString());
        var m = new Mir();
        Assert.True(await m.Entrar(login, "Clave1!"));
        Assert.EndsWith("default.aspx", await m.Destino("UsuarioList.aspx"));
        Assert.Equal("", await m.Destino("default.aspx"));
    }

    [Fact]
    public async Task Cerrar_sesion()
    {
        var m = await Mir.Admin();
        Assert.Equal("", await m.Destino("default.aspx"));
        // Visiting CerrarSesion.aspx ends the session this client holds, so the next page
        // redirects to Login.aspx.
        Assert.Contains("Login.aspx", await m.Destino("CerrarSesion.aspx"));
        Assert.Contains("Login.aspx", await m.Destino("default.aspx"));
    }

    [Fact]
    public async Task Subir_a_DocumentosTMP()
    {
        var token = Guid.NewGuid().ToString();
        MultipartFormDataContent Forma(string t) => new() { { new StringContent(t), "token" }, { new ByteArrayContent("hola"u8.ToArray()), "archivos", "prueba.txt" } };
        // Without a session the upload handler answers 401; with one, a token containing ../ is
        // refused with 400.
        Assert.Equal(HttpStatusCode.Unauthorized, (await new Mir().Http.PostAsync("Handlers/Subir.ashx", Forma(token))).StatusCode);
        var m = await Mir.Admin();
        Assert.Equal(HttpStatusCode.BadRequest, (await m.Http.PostAsync("Handlers/Subir.ashx", Forma("../x"))).StatusCode);
        var r = await Mir.Json(await m.Http.PostAsync("Handlers/Subir.ashx", Forma(token)));
        Assert.Equal(token, r.GetProperty("token").GetString());
        Assert.Equal("prueba.txt", r.GetProperty("archivos")[0].GetString());
        // The file is read straight from DocumentosTMP/<token> under Mir.Sitio, so that folder
        // must be reachable from where the tests run.
        Assert.Equal("hola", File.ReadAllText(Path.Combine(Mir.Sitio, "DocumentosTMP", token, "prueba.txt")));
    }
}
