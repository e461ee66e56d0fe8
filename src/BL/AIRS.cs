/*
 * Validates AIR and periodic-update DTOs, copies them into entities with Datos.Copiar and writes
 * them through Datos. Missing input or an update that matches no row raises AIRException or
 * ActualizacionException with a message for the user. A Codigo of zero means insert, and any other
 * Codigo means an update keyed on that code. Each partial save writes only its own columns, so the
 * general save and the date or document saves do not overwrite each other's fields. Reads load the
 * AIR row first and then attach its anteproyecto with a second query.
 */
using System;
using System.Linq;
using Entities;
using Entities.DTO;
using Entities.Enums;
using Exceptions;

namespace BL
{
    public class AIRS
    {
        // Columnas que Guardar escribe: los documentos y las fechas de consulta pública y del DOF tienen su propio guardado.
        private static readonly string[] Curso =
        {
            "CodigoAnteproyecto", "TipoTramite", "UsuarioActual", "cuestionario", "Estatus",
            "FechaCreacion", "FechaValidacion", "FechaDictaminar", "DiasCreacionTranscurridos",
            "DiasValidacionTranscurridos", "DiasDictamenTranscurridos", "DiasCuestionarioTranscurridos"
        };

        public void Guardar(AIRDTO item)
        {
            if (item.CodigoAnteproyecto == 0)
                throw new AIRException("Seleccione el anteproyecto");
            // Enum.IsDefined accepts only values declared in AIREstatus, so an undeclared number
            // in Estatus is refused before any database call.
            if (!Enum.IsDefined(typeof(AIREstatus), item.Estatus))
                throw new AIRException("Seleccione el estatus del AIR");

            // Copiar fills only the simple-typed properties whose names match on both sides, so
            // navigation properties such as Anteproyecto stay unset.
            var air = Datos.Copiar<AIR>(item);
            // An insert writes every simple column and discards the new serial. An update changes
            // only the columns listed in Curso, keyed by Codigo.
            if (item.Codigo == 0)
                Datos.Insertar(air);
            else
                Actualizar(air, Curso);
        }

        /// <summary>
        /// Every update in AIRS goes through here. Datos.Actualizar keys the UPDATE on Codigo and
        /// returns the row count, so a zero count, from an unknown or zero Codigo, becomes an
        /// AIRException instead of passing silently.
        /// </summary>
        private static void Actualizar(AIR air, params string[] columnas)
        {
            if (Datos.Actualizar(air, columnas) == 0)
                throw new AIRException("El AIR no existe");
        }

        public void GuardarConsultaPublica(AIRDTO item)
        {
            // Only the date is checked here; an unknown Codigo is caught later by Actualizar.
            if (item.FechaConsultaPublica == null)
                throw new AIRException("Indique la fecha de la consulta pública");
            Actualizar(Datos.Copiar<AIR>(item), "FechaConsultaPublica");
        }

        public void GuardarFechaDof(AIRDTO item)
        {
            if (item.FechaPublicacionDOF == null)
                throw new AIRException("Indique la fecha de publicación en el DOF");
            Actualizar(Datos.Copiar<AIR>(item), "FechaPublicacionDOF");
        }

        public void GuardarDictamenParcial(AIRDTO item)
        {
            if (item.ArchivoDictamenParcial == null)
                throw new AIRException("Adjunte el dictamen parcial");
            // The file name and the content are written in one UPDATE from the same DTO, so the
            // stored name and bytes change together.
            Actualizar(Datos.Copiar<AIR>(item), "ArchivoNombreDictamenParcial", "ArchivoDictamenParcial");
        }

        public void GuardarDictamenFinal(AIRDTO item)
        {
            if (item.ArchivoDictamenFinal == null)
                throw new AIRException("Adjunte el dictamen final");
            Actualizar(Datos.Copiar<AIR>(item), "ArchivoNombreDictamenFinal", "ArchivoDictamenFinal");
        }

        public void GuardarConstanciaPublicidad(AIRDTO item)
        {
            if (item.ArchivoConstanciaPublicidad == null)
                throw new AIRException("Adjunte la constancia de publicidad");
            Actualizar(Datos.Copiar<AIR>(item), "ArchivoNombreConstanciaPublicidad", "ArchivoConstanciaPublicidad");
        }

        /// <summary>El AIR con su anteproyecto; null si no existe.</summary>
        public T ObtenerPorAIRID<T>(int codigo, Func<AIR, T> selector)
        {
            // FirstOrDefault yields null when no AIR has that code. default(T) is then null for
            // reference selectors but 0 or false for value-type selectors, so a caller selecting a
            // number cannot tell a missing AIR from a zero.
            var air = Datos.Tabla<AIR>("WHERE codigo = @p0", codigo).FirstOrDefault();
            if (air == null)
                return default(T);
            // If the anteproyecto row is missing, ObtenerPorID returns null and the selector gets
            // an AIR whose Anteproyecto is null.
            air.Anteproyecto = new Anteproyectos().ObtenerPorID(air.CodigoAnteproyecto, x => x);
            return selector(air);
        }
    }

    public class ActualizacionPeriodicas
    {
        public int Guardar(ActualizacionPeriodicaDTO item, string login)
        {
            if (item.CodigoAnteproyecto == 0)
                throw new ActualizacionException("Seleccione el anteproyecto");
            if (string.IsNullOrWhiteSpace(item.Descripcion))
                throw new ActualizacionException("La descripción es obligatoria");

            var actualizacion = Datos.Copiar<ActualizacionPeriodica>(item);
            // Usuario and Fecha always come from the caller's login and the current server clock,
            // never from the DTO, on both insert and update.
            actualizacion.Usuario = login;
            actualizacion.Fecha = DateTime.Now;
            // A new row takes its serial from Insertar so the file rows below can point to it. An
            // update rewrites only the four named columns.
            if (item.Codigo == 0)
                actualizacion.Codigo = Datos.Insertar(actualizacion);
            else if (Datos.Actualizar(actualizacion, "CodigoAnteproyecto", "Descripcion", "Usuario", "Fecha") == 0)
                throw new ActualizacionException("La actualización no existe");

            // Attachments are only added. On an update the new files join those already stored
            // under this code, and a null Archivos list inserts nothing.
            Datos.InsertarArchivos<ArchivoActualizacion>(item.Archivos, "CodigoActualizacionPeriodica", actualizacion.Codigo);
            return actualizacion.Codigo;
        }

        public void ActualizarEstatus(ActualizacionPeriodicaDTO item)
        {
            // The whole DTO is copied, but only Estatus is written, keyed by Codigo.
            if (Datos.Actualizar(Datos.Copiar<ActualizacionPeriodica>(item), "Estatus") == 0)
                throw new ActualizacionException("La actualización no existe");
        }

        /// <summary>Une al AIR las actualizaciones de su anteproyecto que aún no tienen AIR.</summary>
        public void ActualizarCodigoAir(AIRDTO item)
        {
            // ObtenerPorAIRID also loads the anteproyecto, but only its null result is used here
            // as an existence check.
            if (new AIRS().ObtenerPorAIRID(item.Codigo, x => x) == null)
                throw new ActualizacionException("El AIR no existe");
            // The anteproyecto code comes from the DTO. Rows already linked to an AIR are left
            // alone, so a second call throws unless new unlinked updates were saved in between.
            if (Datos.Ejecutar("UPDATE actualizacionperiodica SET codigoair = @p0 WHERE codigoanteproyecto = @p1 AND codigoair IS NULL", item.Codigo, item.CodigoAnteproyecto) == 0)
                throw new ActualizacionException("El anteproyecto no tiene actualizaciones sin AIR");
        }
    }
}
