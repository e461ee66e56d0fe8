using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using Npgsql;

namespace BL
{
    /// <summary>
    /// Acceso a PostgreSQL por Npgsql. Cada entidad es una tabla con su nombre en minúsculas y cada
    /// propiedad simple una columna; los valores van siempre como parámetros @p0, @p1...
    /// </summary>
    internal static class Datos
    {
        private static string Cadena
        {
            get { return ConfigurationManager.ConnectionStrings["MIR"].ConnectionString; }
        }

        private static NpgsqlCommand Comando(NpgsqlConnection conexion, string sql, object[] valores)
        {
            var comando = new NpgsqlCommand(sql, conexion);
            for (int i = 0; i < valores.Length; i++)
            {
                object valor = valores[i];
                if (valor is Enum || valor is byte)
                    valor = Convert.ToInt16(valor);
                comando.Parameters.AddWithValue("p" + i, valor ?? DBNull.Value);
            }
            return comando;
        }

        public static List<T> Lista<T>(string sql, params object[] valores) where T : new()
        {
            var lista = new List<T>();
            var propiedades = typeof(T).GetProperties();
            using (var conexion = new NpgsqlConnection(Cadena))
            {
                conexion.Open();
                using (var lector = Comando(conexion, sql, valores).ExecuteReader())
                {
                    // La propiedad de cada columna se busca una vez, no en cada fila.
                    var columnas = Enumerable.Range(0, lector.FieldCount)
                        .Select(i => propiedades.FirstOrDefault(p => string.Equals(p.Name, lector.GetName(i), StringComparison.OrdinalIgnoreCase)))
                        .ToArray();
                    while (lector.Read())
                    {
                        var fila = new T();
                        for (int i = 0; i < columnas.Length; i++)
                        {
                            var propiedad = columnas[i];
                            if (propiedad == null || lector.IsDBNull(i))
                                continue;
                            var tipo = Nullable.GetUnderlyingType(propiedad.PropertyType) ?? propiedad.PropertyType;
                            var valor = lector.GetValue(i);
                            propiedad.SetValue(fila, tipo.IsEnum ? Enum.ToObject(tipo, valor) : Convert.ChangeType(valor, tipo));
                        }
                        lista.Add(fila);
                    }
                }
            }
            return lista;
        }

        /// <summary>Las filas de la tabla de T que cumplen el filtro (WHERE ..., ORDER BY ...).</summary>
        public static List<T> Tabla<T>(string filtro, params object[] valores) where T : new()
        {
            return Lista<T>("SELECT * FROM " + typeof(T).Name.ToLower() + " " + filtro, valores);
        }

        public static int Ejecutar(string sql, params object[] valores)
        {
            using (var conexion = new NpgsqlConnection(Cadena))
            {
                conexion.Open();
                return Comando(conexion, sql, valores).ExecuteNonQuery();
            }
        }

        public static object Escalar(string sql, params object[] valores)
        {
            using (var conexion = new NpgsqlConnection(Cadena))
            {
                conexion.Open();
                return Comando(conexion, sql, valores).ExecuteScalar();
            }
        }

        private static List<PropertyInfo> Columnas(Type tipo)
        {
            return tipo.GetProperties().Where(p =>
            {
                var t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(DateTime) || t == typeof(byte[]);
            }).ToList();
        }

        /// <summary>
        /// Inserta la entidad. La columna serial (Codigo, o null si la tabla no tiene) la numera la base
        /// y se devuelve.
        /// </summary>
        public static int Insertar(object entidad, string serial = "Codigo")
        {
            var columnas = Columnas(entidad.GetType()).Where(p => p.Name != serial).ToList();
            string sql = string.Format("INSERT INTO {0} ({1}) VALUES ({2})",
                entidad.GetType().Name.ToLower(),
                string.Join(", ", columnas.Select(p => p.Name.ToLower())),
                string.Join(", ", columnas.Select((p, i) => "@p" + i)));
            var valores = columnas.Select(p => p.GetValue(entidad)).ToArray();
            if (serial == null)
            {
                Ejecutar(sql, valores);
                return 0;
            }
            return Convert.ToInt32(Escalar(sql + " RETURNING " + serial.ToLower(), valores));
        }

        /// <summary>
        /// Actualiza las columnas dadas (todas si no se dan) de la fila cuya clave es la de la entidad;
        /// devuelve cuántas filas cambió.
        /// </summary>
        public static int Actualizar(object entidad, string[] claves, params string[] columnas)
        {
            var todas = Columnas(entidad.GetType());
            var cambiar = todas.Where(p => !claves.Contains(p.Name) && (columnas.Length == 0 || columnas.Contains(p.Name))).ToList();
            var llaves = todas.Where(p => claves.Contains(p.Name)).ToList();
            int n = cambiar.Count;
            string sql = string.Format("UPDATE {0} SET {1} WHERE {2}",
                entidad.GetType().Name.ToLower(),
                string.Join(", ", cambiar.Select((p, i) => p.Name.ToLower() + " = @p" + i)),
                string.Join(" AND ", llaves.Select((p, i) => p.Name.ToLower() + " = @p" + (n + i))));
            return Ejecutar(sql, cambiar.Concat(llaves).Select(p => p.GetValue(entidad)).ToArray());
        }

        public static int Actualizar(object entidad, params string[] columnas)
        {
            return Actualizar(entidad, new[] { "Codigo" }, columnas);
        }

        /// <summary>Inserta cada archivo del DTO en la tabla de T, con la llave que lo une a su dueño.</summary>
        public static void InsertarArchivos<T>(System.Collections.IEnumerable archivos, string llave, object codigo) where T : new()
        {
            if (archivos == null)
                return;
            foreach (var archivo in archivos)
            {
                var fila = Copiar<T>(archivo);
                typeof(T).GetProperty(llave).SetValue(fila, codigo);
                Insertar(fila);
            }
        }

        /// <summary>
        /// Como InsertarArchivos, para los dueños cuyos archivos se leen por nombre: uno sin contenido no se
        /// guarda y uno con el nombre de otro ya guardado lo reemplaza.
        /// </summary>
        public static void ReemplazarArchivos<T>(IEnumerable<object> archivos, string llave, object codigo) where T : new()
        {
            var contenido = typeof(T).GetProperty("Archivo");
            var nombre = typeof(T).GetProperty("ArchivoNombre");
            var filas = (archivos ?? Enumerable.Empty<object>()).Select(Copiar<T>).Where(f => contenido.GetValue(f) != null).ToList();
            Ejecutar("DELETE FROM " + typeof(T).Name.ToLower() + " WHERE " + llave.ToLower() + " = @p0 AND archivonombre = ANY(@p1)",
                codigo, filas.Select(f => (string)nombre.GetValue(f)).ToArray());
            InsertarArchivos<T>(filas, llave, codigo);
        }

        /// <summary>Una entidad nueva con los valores de las propiedades del mismo nombre del DTO.</summary>
        public static T Copiar<T>(object origen) where T : new()
        {
            var destino = new T();
            foreach (var propiedad in Columnas(typeof(T)))
            {
                var fuente = origen.GetType().GetProperty(propiedad.Name);
                if (fuente != null)
                    propiedad.SetValue(destino, fuente.GetValue(origen));
            }
            return destino;
        }
    }
}
