using System.Net;
using System.Text;

// Las pruebas comparten el sitio y su base (la UMR es una sola): corren una tras otra.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MIR.Tests;

/// <summary>Un navegador de MIR con su sesión (cookies); no sigue redirecciones.
/// MIR_URL da el sitio (http://127.0.0.1:8080/).</summary>
public class Mir
{
    public static readonly Uri Url = new(Environment.GetEnvironmentVariable("MIR_URL") ?? "http://127.0.0.1:8080/");
    /// <summary>La carpeta src/ del repositorio, donde el sitio guarda DocumentosTMP.</summary>
    public static readonly string Sitio = Raiz();
    public const string Expiro = "La sesión expiró, intente de nuevo";
    public readonly HttpClient Http = new(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false }) { BaseAddress = Url };

    public static async Task<Mir> Admin()
    {
        var m = new Mir();
        Assert.True(await m.Entrar("admin", "Mir2026!"));
        return m;
    }

    public async Task<bool> Entrar(string usuario, string password) =>
        (await Llamar("Login.aspx", "ValidarUsuario", new { usuario, password })).GetProperty("Success").GetBoolean();

    /// <summary>POST a un [WebMethod]: devuelve "d", leído como JSON si es un texto JSON.</summary>
    public async Task<JsonElement> Llamar(string pagina, string metodo, object datos)
    {
        var r = await Http.PostAsync(pagina + "/" + metodo, new StringContent(JsonSerializer.Serialize(datos), Encoding.UTF8, "application/json"));
        var d = (await Json(r)).GetProperty("d");
        if (d.ValueKind != JsonValueKind.String) return d;
        try { return JsonDocument.Parse(d.GetString()).RootElement; } catch (JsonException) { return d; }
    }

    /// <summary>GET Handlers/nombre.ashx?method=metodo&amp;args[k]=v.</summary>
    public async Task<JsonElement> Handler(string nombre, string metodo, object args = null)
    {
        var q = "method=" + metodo + string.Concat((args?.GetType().GetProperties() ?? []).Select(p =>
            "&" + Uri.EscapeDataString("args[" + p.Name + "]") + "=" + Uri.EscapeDataString(p.GetValue(args)?.ToString() ?? "")));
        return await Json(await Http.GetAsync("Handlers/" + nombre + ".ashx?" + q));
    }

    /// <summary>GET de una página: "" si abre (200), o a dónde redirige.</summary>
    public async Task<string> Destino(string pagina)
    {
        var r = await Http.GetAsync(pagina);
        if (r.StatusCode == HttpStatusCode.OK) return "";
        Assert.True((int)r.StatusCode is 301 or 302, pagina + ": " + r.StatusCode);
        return r.Headers.Location.ToString();
    }

    /// <summary>Crea un usuario por UsuariosEdit.aspx y devuelve su login (la contraseña es "clave") y su código.</summary>
    public async Task<(string Login, short Codigo)> NuevoUsuario(string nombre = "Prueba")
    {
        var login = "u" + Guid.NewGuid().ToString("N")[..10];
        var r = await Llamar("UsuariosEdit.aspx", "Guardar", new { usuario = new { Nombre = nombre, Login = login, Password = "clave" } });
        Assert.Equal("", r.GetString());
        return (login, short.Parse(Sql("SELECT codigo FROM usuario WHERE login = :'v0'", login)));
    }

    /// <summary>Una consulta directa a la base del sitio (psql), para lo que ninguna página muestra;
    /// los valores van como variables de psql :'v0', :'v1'...</summary>
    public static string Sql(string consulta, params string[] valores)
    {
        var psi = new System.Diagnostics.ProcessStartInfo("psql", ["-h", "127.0.0.1", "-U", "mir", "-d", "mir", "-tA", "-v", "ON_ERROR_STOP=1",
            .. valores.SelectMany((v, i) => new[] { "-v", "v" + i + "=" + v })]) { RedirectStandardInput = true, RedirectStandardOutput = true };
        psi.Environment["PGPASSWORD"] = "mir";
        using var p = System.Diagnostics.Process.Start(psi);
        p.StandardInput.WriteLine(consulta + ";");
        p.StandardInput.Close();
        var salida = p.StandardOutput.ReadToEnd().Trim();
        p.WaitForExit();
        Assert.Equal(0, p.ExitCode);
        return salida;
    }

    public static async Task<JsonElement> Json(HttpResponseMessage r)
    {
        var texto = await r.Content.ReadAsStringAsync();
        Assert.True(r.IsSuccessStatusCode, r.StatusCode + " " + texto);
        return JsonDocument.Parse(texto).RootElement;
    }

    private static string Raiz()
    {
        var d = new DirectoryInfo(AppContext.BaseDirectory);
        while (d != null && !File.Exists(Path.Combine(d.FullName, "src", "Web.config"))) d = d.Parent;
        return Path.Combine(d?.FullName ?? ".", "src");
    }
}
