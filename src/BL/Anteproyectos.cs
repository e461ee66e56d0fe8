/*
 * Saves and reads anteproyectos and two kinds of comments. One kind is numbered per anteproyecto
 * and published later; the other is attached to an AIR. Saves check required text and that the
 * parent row exists, then write through Datos. Lookups apply the caller's selector to the matching
 * rows and return default when none match. ComentariosAIR relies on Anteproyectos and AIRS for its
 * existence checks, and the AIR-comment listing joins each comment to its AIR in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Entities;
using Entities.DTO;
using Exceptions;

namespace BL
{
    public class Anteproyectos
    {
        public int Guardar(AnteproyectoDTO item)
        {
            if (string.IsNullOrWhiteSpace(item.Titulo))
                throw new AnteproyectoException("El título del anteproyecto es obligatorio");
            if (item.CodigoDependencia == 0)
                throw new AnteproyectoException("Seleccione la dependencia");

            var anteproyecto = Datos.Copiar<Anteproyecto>(item);
            // The new serial from Insertar is cast to short before it is stored in Codigo and used
            // as the key for the files.
            if (item.Codigo == 0)
                anteproyecto.Codigo = (short)Datos.Insertar(anteproyecto);
            else if (Datos.Actualizar(anteproyecto, "Titulo", "CodigoDependencia") == 0)
                throw new AnteproyectoException("El anteproyecto no existe");

            // Attachments are appended and never replaced, on both insert and update.
            Datos.InsertarArchivos<ArchivoAnteproyecto>(item.Archivos, "CodigoAnteproyecto", anteproyecto.Codigo);
            return anteproyecto.Codigo;
        }

        public void ActualizarEstatus(AnteproyectoDTO item)
        {
            if (Datos.Actualizar(Datos.Copiar<Anteproyecto>(item), "Estatus") == 0)
                throw new AnteproyectoException("El anteproyecto no existe");
        }

        public T ObtenerPorID<T>(short codigo, Func<Anteproyecto, T> selector)
        {
            // The selector runs on each matching row before FirstOrDefault; with a unique codigo
            // that is at most one row.
            return Datos.Tabla<Anteproyecto>("WHERE codigo = @p0", codigo).Select(selector).FirstOrDefault();
        }
    }

    public class ComentariosAIR
    {
        /// <summary>Guarda el comentario con el siguiente consecutivo del anteproyecto, sin publicar.</summary>
        public void Guardar(AnteproyectoComentarioDTO item)
        {
            if (string.IsNullOrWhiteSpace(item.Remitente))
                throw new AnteproyectoException("El remitente es obligatorio");
            if (string.IsNullOrWhiteSpace(item.Comentarios))
                throw new AnteproyectoException("El comentario es obligatorio");
            if (new Anteproyectos().ObtenerPorID(item.CodigoAnteproyecto, x => x) == null)
                throw new AnteproyectoException("El anteproyecto no existe");

            var comentario = Datos.Copiar<AnteproyectoComentario>(item);
            // The next consecutivo is one above the highest for this anteproyecto. With 1, 2 and 5
            // stored it is 6, and with none stored coalesce gives 0 + 1 = 1.
            comentario.Consecutivo = Convert.ToInt16(Datos.Escalar("SELECT coalesce(max(consecutivo), 0) + 1 FROM anteproyectocomentario WHERE codigoanteproyecto = @p0", item.CodigoAnteproyecto));
            // New comments start unpublished, and Publicar later sets estatus to true.
            comentario.Estatus = false;
            // A null serial makes Insertar write every simple column and skip RETURNING. These
            // rows are addressed by anteproyecto and consecutivo, as in Publicar.
            Datos.Insertar(comentario, null);
        }

        public void Guardar(ComentarioAIRDTO item)
        {
            if (string.IsNullOrWhiteSpace(item.Comentario))
                throw new AIRException("El comentario es obligatorio");
            if (new AIRS().ObtenerPorAIRID(item.CodigoAIR, x => x) == null)
                throw new AIRException("El AIR no existe");

            var comentario = Datos.Copiar<ComentarioAIR>(item);
            // The comment date comes from the server clock and overrides any value the DTO
            // carried.
            comentario.fechaComentario = DateTime.Now;
            Datos.Insertar(comentario);
        }

        public void Publicar(short codigoAnteproyecto, short consecutivo)
        {
            // Zero rows means no comment has that anteproyecto and consecutivo pair.
            if (Datos.Ejecutar("UPDATE anteproyectocomentario SET estatus = true WHERE codigoanteproyecto = @p0 AND consecutivo = @p1", codigoAnteproyecto, consecutivo) == 0)
                throw new AnteproyectoException("El comentario no existe");
        }

        public List<T> Filter<T>(short codigoAnteproyecto, Func<AnteproyectoComentario, T> selector)
        {
            // Published and unpublished comments are returned alike, in consecutivo order.
            return Datos.Tabla<AnteproyectoComentario>("WHERE codigoanteproyecto = @p0 ORDER BY consecutivo", codigoAnteproyecto).Select(selector).ToList();
        }

        /// <summary>Los comentarios de los AIR del anteproyecto, cada uno con su AIR.</summary>
        public List<T> ObtenerComentarioPorAnteproyecto<T>(short codigoAnteproyecto, Func<ComentarioAIR, T> selector)
        {
            // The anteproyecto's AIRs are keyed by Codigo so each comment finds its AIR without
            // another query.
            var airs = Datos.Tabla<AIR>("WHERE codigoanteproyecto = @p0", codigoAnteproyecto).ToDictionary(a => a.Codigo);
            var comentarios = Datos.Tabla<ComentarioAIR>("WHERE codigoair IN (SELECT codigo FROM air WHERE codigoanteproyecto = @p0) ORDER BY codigo", codigoAnteproyecto);
            // Both queries filter on the same anteproyecto. The dictionary indexer throws
            // KeyNotFoundException if a comment's CodigoAIR is absent.
            foreach (var comentario in comentarios)
                comentario.AIR = airs[comentario.CodigoAIR];
            return comentarios.Select(selector).ToList();
        }
    }
}
