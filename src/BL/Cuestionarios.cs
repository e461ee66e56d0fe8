/*
 * Saves the parts of a regulatory-impact questionnaire and reads some of them back with their
 * attachments. The parts are the impact calculation, exemptions, emergency data and answers, high
 * and medium impact answers, and proposed regulatory actions. Each Guardar validates a few fields,
 * inserts when Codigo is zero and otherwise updates by Codigo, raising its own exception type when
 * nothing matches; most return the row's code. Exemptions and emergency answers replace stored
 * files that share a name with an incoming one, while high and medium impact answers only append.
 * Proposed actions belong to one of three questionnaires and are read back by that questionnaire's
 * code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Entities;
using Entities.DTO;
using Entities.Enums;
using Exceptions;

namespace BL
{
    public class CalculadoraImpactos
    {
        public int Guardar(CalculadoraImpactoDTO item)
        {
            if (item.CodigoAnteproyecto == 0)
                throw new CalculadoraImpactoException("Seleccione el anteproyecto");
            // Each enum is checked with Enum.IsDefined, so only declared members pass; the first
            // failing check decides the message.
            if (!Enum.IsDefined(typeof(TipoRegulacionEnum), item.TipoRegulacion))
                throw new CalculadoraImpactoException("Seleccione el tipo de regulación");
            if (!Enum.IsDefined(typeof(TipoOrdenamientoEnum), item.TipoOrdenamiento))
                throw new CalculadoraImpactoException("Seleccione el tipo de ordenamiento");
            if (!Enum.IsDefined(typeof(TipoAIREnum), item.TipoAIR))
                throw new CalculadoraImpactoException("Seleccione el tipo de AIR");
            if (!Enum.IsDefined(typeof(TipoAccionEnum), item.TipoAccion))
                throw new CalculadoraImpactoException("Seleccione el tipo de acción");

            var calculo = Datos.Copiar<CalculadoraImpacto>(item);
            // A new calculation returns the serial from Insertar.
            if (item.Codigo == 0)
                return Datos.Insertar(calculo);
            // An update rewrites every simple column and returns the DTO's own Codigo.
            if (Datos.Actualizar(calculo) == 0)
                throw new CalculadoraImpactoException("El cálculo no existe");
            return item.Codigo;
        }
    }

    public class Exenciones
    {
        public int Guardar(ExencionDTO item)
        {
            if (string.IsNullOrWhiteSpace(item.pregunta1))
                throw new ExencionException("Responda la pregunta 1");

            var exencion = Datos.Copiar<Exencion>(item);
            // The int serial is cast to short. Updates write only the two answers and publicacion,
            // leaving autorizado to ActualizarEstatus.
            if (item.Codigo == 0)
                exencion.Codigo = (short)Datos.Insertar(exencion);
            else if (Datos.Actualizar(exencion, "pregunta1", "pregunta2", "publicacion") == 0)
                throw new ExencionException("La exención no existe");

            // ObtenerExencion los devuelve por nombre.
            Datos.ReemplazarArchivos<ArchivoExencion>(item.Archivos, "CodigoExencion", exencion.Codigo);
            // The files are stored before the code is returned. With a.pdf and b.pdf saved,
            // sending a.pdf with new content and c.pdf with no content deletes and reinserts
            // a.pdf, skips c.pdf and keeps b.pdf.
            return exencion.Codigo;
        }

        public void ActualizarEstatus(ExencionDTO item)
        {
            // Writes only autorizado, keyed by Codigo.
            if (Datos.Actualizar(Datos.Copiar<Exencion>(item), "autorizado") == 0)
                throw new ExencionException("La exención no existe");
        }

        public T ObtenerPorID<T>(byte codigo, Func<Exencion, T> selector)
        {
            return Datos.Tabla<Exencion>("WHERE codigo = @p0", codigo).Select(selector).FirstOrDefault();
        }
    }

    public class ArchivosExenciones
    {
        public List<T> ObtenerMultiplesPorID<T>(byte codigoExencion, Func<ArchivoExencion, T> selector)
        {
            // Returns the files of one exemption in code order.
            return Datos.Tabla<ArchivoExencion>("WHERE codigoexencion = @p0 ORDER BY codigo", codigoExencion).Select(selector).ToList();
        }
    }

    public class Emergencias
    {
        public int Guardar(EmergenciaDTO item)
        {
            // Only the sector is validated; every other field is saved as given.
            if (!Enum.IsDefined(typeof(TipoSectorEnum), item.Sector))
                throw new EmergenciaException("Seleccione el sector");

            var emergencia = Datos.Copiar<Emergencia>(item);
            if (item.Codigo == 0)
                return Datos.Insertar(emergencia);
            if (Datos.Actualizar(emergencia) == 0)
                throw new EmergenciaException("La emergencia no existe");
            return item.Codigo;
        }

        public T ObtenerPorID<T>(short codigo, Func<Emergencia, T> selector)
        {
            return Datos.Tabla<Emergencia>("WHERE codigo = @p0", codigo).Select(selector).FirstOrDefault();
        }
    }

    public class RespuestasEmergencia
    {
        public int Guardar(RespuestaEmergenciaDTO item, string usuario)
        {
            if (item.CodigoAnteproyecto == 0)
                throw new EmergenciaException("Seleccione el anteproyecto");

            var respuesta = Datos.Copiar<RespuestaEmergencia>(item);
            respuesta.Usuario = usuario;
            // Usuario comes from the caller on both paths, and an update rewrites every simple
            // column.
            if (item.Codigo == 0)
                respuesta.Codigo = Datos.Insertar(respuesta);
            else if (Datos.Actualizar(respuesta) == 0)
                throw new EmergenciaException("La respuesta no existe");

            // ObtenerRespuestasEmergencia los devuelve por nombre.
            Datos.ReemplazarArchivos<ArchivoEmergencia>(item.Archivos, "CodigoRespuestaEmergencia", respuesta.Codigo);
            return respuesta.Codigo;
        }

        /// <summary>La última respuesta del anteproyecto; null si no tiene.</summary>
        public T ObtenerPorAnteproyecto<T>(short codigoAnteproyecto, Func<RespuestaEmergencia, T> selector)
        {
            // Highest code first, so the row returned is the anteproyecto's answer with the
            // largest serial.
            return Datos.Tabla<RespuestaEmergencia>("WHERE codigoanteproyecto = @p0 ORDER BY codigo DESC", codigoAnteproyecto).Select(selector).FirstOrDefault();
        }
    }

    public class ArchivoEmergencias
    {
        public List<T> ObtenerMultiplesPorID<T>(int codigoRespuesta, Func<ArchivoEmergencia, T> selector)
        {
            // Returns the attachments of one emergency answer, in code order.
            return Datos.Tabla<ArchivoEmergencia>("WHERE codigorespuestaemergencia = @p0 ORDER BY codigo", codigoRespuesta).Select(selector).ToList();
        }
    }

    public class RespuestasAltoImpacto
    {
        public int Guardar(RespuestaAltoImpactoDTO item, string usuario)
        {
            if (item.CodigoAnteproyecto == 0)
                throw new RespuestaImpactoException("Seleccione el anteproyecto");

            var respuesta = Datos.Copiar<RespuestaAltoImpacto>(item);
            respuesta.Usuario = usuario;
            if (item.Codigo == 0)
                respuesta.Codigo = Datos.Insertar(respuesta);
            else if (Datos.Actualizar(respuesta) == 0)
                throw new RespuestaImpactoException("La respuesta no existe");

            // These files are appended, unlike the emergency answers' files, so resending a file
            // with the same name stores a second row.
            Datos.InsertarArchivos<ArchivoAltoImpacto>(item.Archivos, "CodigoRespuestaAltoImpacto", respuesta.Codigo);
            return respuesta.Codigo;
        }
    }

    public class RespuestasImpactoMedio
    {
        public int Guardar(RespuestaImpactoMedioDTO item, string usuario)
        {
            if (item.CodigoAnteproyecto == 0)
                throw new RespuestaImpactoException("Seleccione el anteproyecto");

            var respuesta = Datos.Copiar<RespuestaImpactoMedio>(item);
            respuesta.Usuario = usuario;
            if (item.Codigo == 0)
                respuesta.Codigo = Datos.Insertar(respuesta);
            else if (Datos.Actualizar(respuesta) == 0)
                throw new RespuestaImpactoException("La respuesta no existe");

            // Follows the same append-only rule as the high impact answers.
            Datos.InsertarArchivos<ArchivoImpactoMedio>(item.Archivos, "CodigoRespuestaImpactoMedio", respuesta.Codigo);
            return respuesta.Codigo;
        }
    }

    public class AccionRegulacionPropuestas
    {
        /// <summary>
        /// Guarda los renglones de acciones de un cuestionario. Un renglón incompleto se rechaza con
        /// EmergenciaException si es del cuestionario de emergencia y con RespuestaImpactoException si no.
        /// </summary>
        public void Guardar(List<AccionRegulacionPropuestaDTO> item)
        {
            // Every row is checked before any write, so one incomplete row rejects the whole list
            // with nothing saved. An empty list does nothing.
            foreach (var renglon in item)
            {
                if (string.IsNullOrWhiteSpace(renglon.Accion) || string.IsNullOrWhiteSpace(renglon.NombredelTramite))
                {
                    string mensaje = "La acción y el nombre del trámite son obligatorios";
                    if (renglon.CodigoCuestionarioEmergencia != null)
                        throw new EmergenciaException(mensaje);
                    throw new RespuestaImpactoException(mensaje);
                }
            }

            // Each row is inserted or updated in its own command, so a database error partway
            // leaves the earlier rows written.
            foreach (var renglon in item)
            {
                // The questionnaire key columns are copied from the DTO row; the Filter methods
                // later find rows by these columns.
                var accion = Datos.Copiar<AccionRegulacionPropuesta>(renglon);
                if (renglon.Codigo == 0)
                    Datos.Insertar(accion);
                else
                    Datos.Actualizar(accion);
            }
        }

        /// <summary>Borra la acción con ese código.</summary>
        public void DropTablas(short codigo)
        {
            // Deletes only the row with that code; zero rows raises AIRException.
            if (Datos.Ejecutar("DELETE FROM accionregulacionpropuesta WHERE codigo = @p0", codigo) == 0)
                throw new AIRException("La acción no existe");
        }

        // id es el código del cuestionario al que pertenecen las acciones.
        public List<T> FilterAltoImpacto<T>(short id, short tipoTramite, short cuestionario, Func<AccionRegulacionPropuesta, T> selector)
        {
            // Compares only codigocuestionarioaltoimpacto with id and returns the rows in code
            // order.
            return Datos.Tabla<AccionRegulacionPropuesta>("WHERE codigocuestionarioaltoimpacto = @p0 ORDER BY codigo", id).Select(selector).ToList();
        }

        public List<T> FilterModeradoImpacto<T>(short id, short tipoTramite, short cuestionario, Func<AccionRegulacionPropuesta, T> selector)
        {
            // Same as FilterAltoImpacto, on codigocuestionariomoderadoimpacto.
            return Datos.Tabla<AccionRegulacionPropuesta>("WHERE codigocuestionariomoderadoimpacto = @p0 ORDER BY codigo", id).Select(selector).ToList();
        }

        public List<T> FilterEmergencia<T>(short id, short tipoTramite, short cuestionario, Func<AccionRegulacionPropuesta, T> selector)
        {
            // Same as FilterAltoImpacto, on codigocuestionarioemergencia.
            return Datos.Tabla<AccionRegulacionPropuesta>("WHERE codigocuestionarioemergencia = @p0 ORDER BY codigo", id).Select(selector).ToList();
        }
    }
}
