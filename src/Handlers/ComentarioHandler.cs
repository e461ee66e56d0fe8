/*
 * Answers JSON requests for the comments belonging to an anteproyecto, choosing the action by the
 * "method" request value. GetComentariosAnteproyecto loads the anteproyecto title and its
 * comments. It writes each comment's attached bytes to a folder under DocumentosTMP and returns a
 * URL per file in place of the bytes. ObtenerComentario returns ComentarioAIRDTO rows with the
 * text of their AIR status. Both methods parse args[id] as a short, and an unparsable value leaves
 * id at 0, which is still used for the lookups.
 */
using BL;
using Entities;
using Entities.DTO;
using Exceptions;
using MIR.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.SessionState;

namespace MIR.Handlers
{
    /// <summary>
    /// Descripción breve de ComentarioHandler
    /// </summary>
    public class ComentarioHandler : IHttpHandler, IReadOnlySessionState, IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            var method = context.Request["method"];

            if (method == "ObtenerComentario")
            {
                ObtenerComentario(context);
            }

            if (method == "GetComentariosAnteproyecto")
            {
                GetComentariosAnteproyecto(context);
            }

        }

        private void GetComentariosAnteproyecto(HttpContext context)
        {
            var request = context.Request;
            var comentariosAIRBL = new ComentariosAIR();
            var bl = new Anteproyectos();
            short id = 0;
            short.TryParse(request["args[id]"], out id);

            var anteproyecto = bl.ObtenerPorID(id,
                x => new AnteproyectoDTO
                {
                    Titulo = x.Titulo,
                });

            var comentarios = comentariosAIRBL.Filter(id,
                                x => new AnteproyectoComentarioDTO
                                {
                                    Archivo = x.Archivo,
                                    Comentarios = x.Comentarios,
                                    Remitente = x.Remitente,
                                    Consecutivo = x.Consecutivo,
                                    NombreArchivo = x.NombreArchivo,
                                    Estatus = x.Estatus,
                                    Tipo = x.Tipo
                                });



            //URL base
            string ruta = string.Concat(request.Url.GetLeftPart(UriPartial.Authority), request.ApplicationPath);
            // ApplicationPath is "/" at the site root but has no trailing slash inside a virtual
            // directory. For example, authority + "/app" becomes authority + "/app/", so the file
            // URLs built below join correctly.
            if (ruta.Substring(ruta.Length - 1) != "/")
            {
                ruta = ruta + '/';
            }

            //ruta con carpetas relativa
            string rutaRelativa = "DocumentosTMP/" + string.Format("{0}-{1}", id.ToString(), comentarios.Count());
            string finalPath = HttpContext.Current.Server.MapPath("~/" + rutaRelativa);

            // The folder is created only when there are comments. With no comments and no existing
            // folder, the loop is skipped and no URL is assigned.
            if (comentarios.Count() > 0 && !Directory.Exists(finalPath))
            {
                Directory.CreateDirectory(finalPath);
            }
            if (Directory.Exists(finalPath))
            {
                foreach (var comentarioAnteproyecto in comentarios)
                {
                    // GetFileName keeps only the last path segment. A stored name like "a/b.pdf"
                    // is therefore written as "b.pdf" directly inside finalPath.
                    string nombreArchivo = comentarioAnteproyecto.NombreArchivo != null
                        ? Path.GetFileName(comentarioAnteproyecto.NombreArchivo)
                        : null;

                    if (!string.IsNullOrEmpty(nombreArchivo) && nombreArchivo != "." && nombreArchivo != "..")
                    {
                        File.WriteAllBytes(Path.Combine(finalPath, nombreArchivo),
                                                comentarioAnteproyecto.Archivo);


                        comentarioAnteproyecto.URL = ruta + rutaRelativa + "/" + nombreArchivo;
                        // After the file is on disk, the bytes are dropped from the DTO, and
                        // clients fetch the content through URL instead.
                        comentarioAnteproyecto.Archivo = null;
                    }
                    else
                    {
                        // Comments with no usable file name get an empty URL rather than a link.
                        comentarioAnteproyecto.URL = string.Empty;
                    }
                }
            }

            context.Response.ContentType = "application/json";
            context.Response.Write(JsonConvert.SerializeObject(
                new
                {
                    titulo = anteproyecto.Titulo,
                    data = comentarios.Select(x => new
                    {
                        x.Comentarios,
                        x.Remitente,
                        x.Consecutivo,
                        x.NombreArchivo,
                        Tipo = x.Tipo.GetStringValue(),
                        Estatus = x.Estatus ? "Publicado" : "No publicado",
                        x.NombreAnteproyecto,
                        x.URL
                    }).ToList()
                }));
        }

        private void ObtenerComentario(HttpContext context)
        {
            var request = context.Request;

            short id = 0;
            short.TryParse(request["args[id]"], out id);

            var bl = new ComentariosAIR();

            // The projection must copy AIR, because the response below reads x.AIR.Estatus for
            // every row.
            List<ComentarioAIRDTO> comentarios = bl.ObtenerComentarioPorAnteproyecto(id, x => new ComentarioAIRDTO()
            {
                Comentario = x.Comentario,
                fechaComentario = x.fechaComentario,
                Codigo = x.Codigo,
                AIR = x.AIR
            }).ToList();

            if (comentarios == null)
            {
                comentarios = new List<ComentarioAIRDTO>();
            }

            context.Response.ContentType = "application/json";
            context.Response.Write(JsonConvert.SerializeObject(
                new
                {
                    data = comentarios.Select(x => new { x.Comentario, x.fechaComentario, x.Codigo, estatus = x.AIR.Estatus.GetStringValue() }).ToList()
                }
            ));
        }

        public bool IsReusable
        {
            get
            {
                // Returning false makes ASP.NET create a new handler instance for each request.
                return false;
            }
        }
    }
}
