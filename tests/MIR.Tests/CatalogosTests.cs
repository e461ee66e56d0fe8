/*
 * Covers the catalogue pages for secretariats, cargos, dependencies, the UMR record and
 * municipalities. Each test opens the list and edit pages, saves through the page's Guardar method
 * and reads the result back through the matching handler, finding new rows by a name made unique
 * with a GUID suffix. The UMR test changes the one shared UMR record and puts the earlier
 * dependency back at the end.
 */
namespace MIR.Tests;

public class CatalogosTests
{
    static string Nombre(string n) => n + " " + Guid.NewGuid().ToString("N")[..8];

    static async Task<int> NuevaSecretaria(Mir m, string nombre)
    {
        Assert.Equal("", (await m.Llamar("SecretariaEdit.aspx", "Guardar", new { item = new { Nombre = nombre } })).GetProperty("Message").GetString());
        // The save does not return the code, so the new secretariat is found in the full list by
        // its unique name; Single fails the test if that name is missing or repeated.
        return (await m.Handler("SecretariaHandler", "ObtenerSecretarias")).GetProperty("response").EnumerateArray()
            .Single(s => s.GetProperty("Nombre").GetString() == nombre).GetProperty("Codigo").GetInt32();
    }

    /// <summary>
    /// Returns the entry with this name from the handler's data array, or a default JsonElement
    /// whose ValueKind is Undefined when none matches, which the tests use to check absence.
    /// </summary>
    static async Task<JsonElement> Dependencia(Mir m, string metodo, object args, string nombre) =>
        (await m.Handler("DependenciaHandler", metodo, args)).GetProperty("data").EnumerateArray()
            .SingleOrDefault(d => d.GetProperty("Nombre").GetString() == nombre);

    [Fact]
    public async Task Secretarias()
    {
        var m = await Mir.Admin();
        Assert.Equal("", await m.Destino("SecretariaList.aspx"));
        Assert.Equal("", await m.Destino("SecretariaEdit.aspx?id=1"));
        var nombre = Nombre("Secretaría");
        var id = await NuevaSecretaria(m, nombre);
        // GetSecretaria answers with lower-case property names, unlike the list.
        Assert.Equal(nombre, (await m.Handler("SecretariaHandler", "GetSecretaria", new { id })).GetProperty("nombre").GetString());
        var r = await m.Llamar("SecretariaEdit.aspx", "Guardar", new { item = new { Codigo = id, Nombre = nombre, Descripcion = "cambiada" } });
        Assert.Equal("", r.GetProperty("Message").GetString());
        Assert.Equal("cambiada", (await m.Handler("SecretariaHandler", "GetSecretaria", new { id })).GetProperty("descripcion").GetString());
        // A save with an empty name and no code is refused.
        r = await m.Llamar("SecretariaEdit.aspx", "Guardar", new { item = new { Nombre = "" } });
        Assert.Equal("El nombre de la secretaría es obligatorio", r.GetProperty("Message").GetString());
    }

    [Fact]
    public async Task Cargos()
    {
        var m = await Mir.Admin();
        Assert.Equal("", await m.Destino("CargoList.aspx"));
        Assert.Equal("", await m.Destino("CargoEdit.aspx?id=1"));
        var nombre = Nombre("Cargo");
        Assert.Equal("", (await m.Llamar("CargoEdit.aspx", "Guardar", new { item = new { Nombre = nombre } })).GetProperty("Mensaje").GetString());
        var id = (await m.Handler("CargoHandler", "ObtenerCargos")).GetProperty("data").EnumerateArray()
            .Single(c => c.GetProperty("Nombre").GetString() == nombre).GetProperty("Codigo").GetInt32();
        var r = await m.Llamar("CargoEdit.aspx", "Guardar", new { item = new { Codigo = id, Nombre = nombre + "!", Descripcion = "d" } });
        Assert.Equal("", r.GetProperty("Mensaje").GetString());
        var c = await m.Handler("CargoHandler", "GetCargo", new { id });
        Assert.Equal((nombre + "!", "d"), (c.GetProperty("Nombre").GetString(), c.GetProperty("Descripcion").GetString()));
        // A name of a single space counts as empty.
        r = await m.Llamar("CargoEdit.aspx", "Guardar", new { item = new { Codigo = id, Nombre = " " } });
        Assert.Equal("El nombre del cargo es obligatorio", r.GetProperty("Mensaje").GetString());
    }

    [Fact]
    public async Task Dependencias()
    {
        var m = await Mir.Admin();
        Assert.Equal("", await m.Destino("DependenciaList.aspx"));
        Assert.Equal("", await m.Destino("DependenciaEdit.aspx?id=1"));
        var (secretaria, otra) = (Nombre("Secretaría"), Nombre("Secretaría"));
        var (s1, s2) = (await NuevaSecretaria(m, secretaria), await NuevaSecretaria(m, otra));
        var (titular, enlace) = (await m.NuevoUsuario(), await m.NuevoUsuario());
        var nombre = Nombre("Dependencia");
        var item = new { Codigo = 0, Nombre = nombre, CodigoSecretaria = s1, CodigoUsuarioTitular = titular.Codigo, CodigoUsuarioEnlace = enlace.Codigo };
        // A client without a session gets Mir.Expiro, and the query that follows shows no row was
        // written.
        Assert.Equal(Mir.Expiro, (await new Mir().Llamar("DependenciaEdit.aspx", "Guardar", new { item })).GetProperty("Mensaje").GetString());
        Assert.Equal("", Mir.Sql("SELECT codigo FROM dependencia WHERE nombre = :'v0'", nombre));
        Assert.Equal("", (await m.Llamar("DependenciaEdit.aspx", "Guardar", new { item })).GetProperty("Mensaje").GetString());
        var d = await Dependencia(m, "ObtenerDependencias", null, nombre);
        Assert.Equal(secretaria, d.GetProperty("Secretaria").GetString());
        var id = d.GetProperty("CodigoDependencia").GetInt32();
        var g = await m.Handler("DependenciaHandler", "GetDependencia", new { id });
        // The stored secretariat, titular and enlace codes must match what was sent.
        Assert.Equal((s1, titular.Codigo, enlace.Codigo), (g.GetProperty("CodigoSecretaria").GetInt32(),
            g.GetProperty("CodigoUsuarioTitular").GetInt16(), g.GetProperty("CodigoUsuarioEnlace").GetInt16()));
        Assert.NotEqual(JsonValueKind.Undefined, (await Dependencia(m, "ObtenerPorSecretaria", new { id = s1 }, nombre)).ValueKind);
        // with copies the anonymous item, keeping the name and users while setting the found code
        // and moving the dependency to the second secretariat.
        item = item with { Codigo = id, CodigoSecretaria = s2 };
        Assert.Equal("", (await m.Llamar("DependenciaEdit.aspx", "Guardar", new { item })).GetProperty("Mensaje").GetString());
        // After the move the dependency no longer appears under the first secretariat, and the
        // listing under the second names the second secretariat.
        Assert.Equal(JsonValueKind.Undefined, (await Dependencia(m, "ObtenerPorSecretaria", new { id = s1 }, nombre)).ValueKind);
        Assert.Equal(otra, (await Dependencia(m, "ObtenerPorSecretaria", new { id = s2 }, nombre)).GetProperty("Secretaria").GetString());
        var r = await m.Llamar("DependenciaEdit.aspx", "Guardar", new { item = new { Nombre = nombre } });
        Assert.Equal("Seleccione la secretaría", r.GetProperty("Mensaje").GetString());
    }

    [Fact]
    public async Task UMR()
    {
        var m = await Mir.Admin();
        Assert.Equal("", await m.Destino("UMR.aspx"));
        var nombre = Nombre("UMR");
        var item = new { Nombre = nombre, CodigoSecretaria = await NuevaSecretaria(m, Nombre("Secretaría")) };
        Assert.Equal("", (await m.Llamar("DependenciaEdit.aspx", "Guardar", new { item })).GetProperty("Mensaje").GetString());
        var dep = (await Dependencia(m, "ObtenerDependencias", null, nombre)).GetProperty("CodigoDependencia").GetInt16();
        // The current UMR is read first so it can be restored, and its Codigo is reused so every
        // save edits that record.
        var antes = await m.Handler("DependenciaHandler", "GetDependenciaUMR");
        var codigo = antes.GetProperty("Codigo").GetInt16();
        async Task<string> Guardar(short dependencia) => (await m.Llamar("UMR.aspx", "Guardar",
            new { item = new { Codigo = codigo, CodigoDependencia = dependencia } })).GetProperty("Message").GetString();
        Assert.Equal("", await Guardar(dep));
        var umr = await m.Handler("DependenciaHandler", "GetDependenciaUMR");
        // The record must have Codigo 1 and now point at the new dependency.
        Assert.Equal((1, dep), (umr.GetProperty("Codigo").GetInt32(), umr.GetProperty("CodigoDependencia").GetInt16()));
        Assert.Equal("Seleccione la dependencia", await Guardar(0));
        // Restores the earlier dependency only when one was set, meaning its code is above 0.
        if (antes.GetProperty("CodigoDependencia").GetInt16() is var previa and > 0) Assert.Equal("", await Guardar(previa));
    }

    [Fact]
    public async Task Municipios()
    {
        // A random state code from 40 to 254 keeps these rows apart from other data; c goes to the
        // next state and must not be listed.
        var estado = Random.Shared.Next(40, 255);
        var (a, b, c) = (Nombre("A"), Nombre("B"), Nombre("C"));
        // Parameters are v0 the state, v1 a, v2 b, v3 c and v4 the next state, so b is inserted
        // before a.
        Mir.Sql("INSERT INTO municipio (nombre, codigoestado) VALUES (:'v2', :'v0'), (:'v1', :'v0'), (:'v3', :'v4')",
            estado.ToString(), a, b, c, (estado + 1).ToString());
        var r = await (await Mir.Admin()).Handler("EstadoHandler", "ObteneMunicipiosPorEstado", new { id = estado });
        var nombres = r.GetProperty("data").EnumerateArray().Select(x => x.GetProperty("Nombre").GetString());
        // Only the three test names are kept, since the state may already hold other rows; the
        // expected order a, b is the reverse of insertion, so it depends on the handler's
        // ordering, under which the A name precedes the B name.
        Assert.Equal(new[] { a, b }, nombres.Where(n => n == a || n == b || n == c));
    }
}
