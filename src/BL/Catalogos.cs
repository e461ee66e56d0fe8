/*
 * Maintains the catalogue tables: secretarías, cargos, dependencias with their UMR rows, and
 * municipios by state. Each Guardar checks the required name or parent code. It then inserts when
 * Codigo is zero, or otherwise rewrites every simple column of the row with that Codigo and throws
 * when no row matches. Reads pass a WHERE or ORDER BY fragment to Datos.Tabla and map the rows
 * through the caller's selector. Dependency reads go through Cargar, which loads all secretarías
 * and all UMR rows and attaches them to each dependency in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Entities;
using Entities.DTO;
using Exceptions;

namespace BL
{
    public class Secretarias
    {
        public void Guardar(SecretariaDTO item)
        {
            if (string.IsNullOrWhiteSpace(item.Nombre))
                throw new SecretariaException("El nombre de la secretaría es obligatorio");

            var secretaria = Datos.Copiar<Secretaria>(item);
            // With no column list, Actualizar overwrites every simple column except Codigo, so
            // fields left empty in the DTO are cleared in the table.
            if (item.Codigo == 0)
                Datos.Insertar(secretaria);
            else if (Datos.Actualizar(secretaria) == 0)
                throw new SecretariaException("La secretaría no existe");
        }

        public T ObtenerPorID<T>(byte codigo, Func<Secretaria, T> selector)
        {
            // Datos sends the byte code as a smallint parameter. The result is default when no row
            // matches.
            return Datos.Tabla<Secretaria>("WHERE codigo = @p0", codigo).Select(selector).FirstOrDefault();
        }

        public List<T> Filter<T>(Func<Secretaria, T> selector)
        {
            // Returns the whole table in code order.
            return Datos.Tabla<Secretaria>("ORDER BY codigo").Select(selector).ToList();
        }
    }

    public class Cargos
    {
        public void Guardar(CargoDTO item)
        {
            if (string.IsNullOrWhiteSpace(item.Nombre))
                throw new CargoException("El nombre del cargo es obligatorio");

            var cargo = Datos.Copiar<Cargo>(item);
            if (item.Codigo == 0)
                Datos.Insertar(cargo);
            else if (Datos.Actualizar(cargo) == 0)
                throw new CargoException("El cargo no existe");
        }

        /// <summary>
        /// Same lookup rule as Secretarias: the byte code becomes a smallint, and the result is
        /// default when nothing matches.
        /// </summary>
        public T ObtenerPorID<T>(byte codigo, Func<Cargo, T> selector)
        {
            return Datos.Tabla<Cargo>("WHERE codigo = @p0", codigo).Select(selector).FirstOrDefault();
        }

        public List<T> Filter<T>(Func<Cargo, T> selector)
        {
            return Datos.Tabla<Cargo>("ORDER BY codigo").Select(selector).ToList();
        }
    }

    public class Dependencias
    {
        /// <summary>Las dependencias del filtro con su secretaría y sus renglones de la UMR.</summary>
        private static List<Dependencia> Cargar(string filtro, params object[] valores)
        {
            // filtro is appended to SELECT * FROM dependencia, and valores fill @p0 onward.
            var dependencias = Datos.Tabla<Dependencia>(filtro, valores);
            // All secretarías are read at once and indexed by Codigo, whatever the filter selects.
            var secretarias = Datos.Tabla<Secretaria>("").ToDictionary(s => s.Codigo);
            var umr = Datos.Tabla<DependenciaUMR>("");
            foreach (var dependencia in dependencias)
            {
                // This indexer lookup throws KeyNotFoundException when a dependency's
                // CodigoSecretaria has no secretaría row, instead of leaving Secretaria null.
                dependencia.Secretaria = secretarias[dependencia.CodigoSecretaria];
                // Each dependency gets a new list of its UMR rows, empty when it has none, found
                // by scanning all UMR rows.
                dependencia.DependenciaUMR = umr.Where(u => u.CodigoDependencia == dependencia.Codigo).ToList();
            }
            return dependencias;
        }

        public void Guardar(DependenciaDTO item)
        {
            if (string.IsNullOrWhiteSpace(item.Nombre))
                throw new DependenciaException("El nombre de la dependencia es obligatorio");
            if (item.CodigoSecretaria == 0)
                throw new DependenciaException("Seleccione la secretaría");

            var dependencia = Datos.Copiar<Dependencia>(item);
            if (item.Codigo == 0)
                Datos.Insertar(dependencia);
            else if (Datos.Actualizar(dependencia) == 0)
                throw new DependenciaException("La dependencia no existe");
        }

        public void Guardar(DependenciaUMRDTO item)
        {
            // Only the parent dependency is checked; the rest of the UMR row is written as given.
            if (item.CodigoDependencia == 0)
                throw new DependenciaException("Seleccione la dependencia");

            var umr = Datos.Copiar<DependenciaUMR>(item);
            if (item.Codigo == 0)
                Datos.Insertar(umr);
            else if (Datos.Actualizar(umr) == 0)
                throw new DependenciaException("La UMR no existe");
        }

        /// <summary>
        /// The two ObtenerPorID overloads differ only in the selector's entity type. This one loads
        /// a dependency with its links through Cargar; the other reads a UMR row by its own Codigo
        /// without links.
        /// </summary>
        public T ObtenerPorID<T>(short codigo, Func<Dependencia, T> selector)
        {
            return Cargar("WHERE codigo = @p0", codigo).Select(selector).FirstOrDefault();
        }

        public T ObtenerPorID<T>(short codigo, Func<DependenciaUMR, T> selector)
        {
            return Datos.Tabla<DependenciaUMR>("WHERE codigo = @p0", codigo).Select(selector).FirstOrDefault();
        }

        public List<T> Filter<T>(Func<Dependencia, T> selector)
        {
            return Cargar("ORDER BY codigo").Select(selector).ToList();
        }

        public List<T> ObtenerPorSecretaria<T>(short codigoSecretaria, Func<Dependencia, T> selector)
        {
            return Cargar("WHERE codigosecretaria = @p0 ORDER BY codigo", codigoSecretaria).Select(selector).ToList();
        }

        /// <summary>La dependencia de la que el usuario es enlace; null si no lo es de ninguna.</summary>
        public T dependenciaenlace<T>(short codigoUsuario, Func<Dependencia, T> selector)
        {
            // If the user is enlace of several dependencies, ORDER BY codigo makes the one with
            // the lowest code win.
            return Cargar("WHERE codigousuarioenlace = @p0 ORDER BY codigo", codigoUsuario).Select(selector).FirstOrDefault();
        }

        /// <summary>La dependencia de la que el usuario es titular; null si no lo es de ninguna.</summary>
        public T dependenciatitular<T>(short codigoUsuario, Func<Dependencia, T> selector)
        {
            // Uses the same lowest-code rule as dependenciaenlace, applied to
            // codigousuariotitular.
            return Cargar("WHERE codigousuariotitular = @p0 ORDER BY codigo", codigoUsuario).Select(selector).FirstOrDefault();
        }

        /// <summary>El renglón de la UMR de la dependencia; null si la dependencia no es la UMR.</summary>
        public T dependenciaumr<T>(short codigoDependencia, Func<DependenciaUMR, T> selector)
        {
            // Filters by the parent dependency's code, not the UMR row's code. There is no ORDER
            // BY, so with several rows the first one the database returns is used.
            return Datos.Tabla<DependenciaUMR>("WHERE codigodependencia = @p0", codigoDependencia).Select(selector).FirstOrDefault();
        }
    }

    public class Estados
    {
        public List<T> FilterMunicipio<T>(byte estado, Func<Municipio, T> selector)
        {
            // Returns the state's municipios in name order; the byte state code becomes a smallint
            // parameter.
            return Datos.Tabla<Municipio>("WHERE codigoestado = @p0 ORDER BY nombre", estado).Select(selector).ToList();
        }
    }
}
