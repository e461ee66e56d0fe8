/*
 * Serves JSON to the browser for emergency questionnaires, picking one of four readers by the
 * "method" request value. Each reader parses a short id from "args[id]", asks a BL class for a
 * projected DTO, falls back to an empty DTO when the lookup returns null, and writes the result
 * with Json.NET. The answers reader also writes stored attachment bytes into DocumentosTMP/<id>
 * under the web app and returns URLs to them, so it changes the disk as well as reading. Session
 * state is only read.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Collections.Generic;
using Entities;
using MIR.Helpers;
using Entities.DTO;

namespace MIR.Handlers
{
    public class EmergenciaHandler : IHttpHandler, System.Web.SessionState.IReadOnlySessionState, System.Web.SessionState.IRequiresSessionState
    {

       
        public void ProcessRequest(HttpContext context)
        {
            String method = context.Request["method"];
            // These are separate ifs, not else-ifs, but the names differ, so at most one runs; a
            // missing or unknown method writes nothing and leaves the response body empty.
            if (method == "ObtenerCombos")
            {
                ObtenerCombos(context);
            }
            if (method == "ObtenerIdEmergencia")
            {
                ObtenerIdEmergencia(context);
            }
            if (method == "ObtenerEmergencia")
            {
                ObtenerEmergencia(context);
            }
            if (method == "ObtenerRespuestasEmergencia")
            {
                ObtenerRespuestasEmergencia(context);
            }
        }

        private void ObtenerIdEmergencia(HttpContext context)
        {
            var request = context.Request;
            short idAnteproyecto = 0;
            // A failed parse leaves 0, so a missing id, text or a value outside short range such
            // as 40000 all look up project 0.
            short.TryParse(request["args[id]"], out idAnteproyecto);
            var emergenciaBL = new BL.RespuestasEmergencia();
            var emergenciaDTO = emergenciaBL.ObtenerPorAnteproyecto(idAnteproyecto, x => new RespuestaEmergenciaDTO { Codigo = x.Codigo });
            // When no answer exists the client gets {"data":0}, so 0 is the reply for "none
            // found".
            emergenciaDTO = emergenciaDTO ?? new RespuestaEmergenciaDTO { Codigo = 0 };

            context.Response.ContentType = "application/json";
            context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(new { data = emergenciaDTO.Codigo }));
        }

        private void ObtenerEmergencia(HttpContext context)
        {
            var request = context.Request;
            short id = 0;
            short.TryParse(request["args[id]"], out id);
            var emergenciaBL = new BL.Emergencias();
            var emergenciaDTO = emergenciaBL.ObtenerPorID(id, x => new EmergenciaDTO { Codigo = x.Codigo,pregunta1=x.pregunta1,pregunta2=x.pregunta2,Sector=x.Sector });
            // A null lookup becomes a DTO with default field values, so the JSON shape is the same
            // whether or not the record exists.
            emergenciaDTO = emergenciaDTO ?? new EmergenciaDTO();

            context.Response.ContentType = "application/json";
            context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(new { data = new { 
                Codigo=emergenciaDTO.Codigo,pregunta1=emergenciaDTO.pregunta1,pregunta2=emergenciaDTO.pregunta2,
                Sector = emergenciaDTO.Sector
            } }));
        }

        private void ObtenerRespuestasEmergencia(HttpContext context)
        {
            var request = context.Request;
            short idAnteproyecto;
            var respuestaEmergencia = new RespuestaEmergenciaDTO();
            var archivosEmergencia = new List<ArchivoEmergenciaDTO>();
            // If parsing fails, idAnteproyecto is still set to 0 by TryParse, the empty DTO and
            // list stay in place, and the temp folder below becomes DocumentosTMP/0.
            if (short.TryParse(request["args[id]"], out idAnteproyecto))
            {

                var respuEmergenciaBL = new BL.RespuestasEmergencia();
                var archEmergenciaBL = new BL.ArchivoEmergencias();
                respuestaEmergencia = respuEmergenciaBL.ObtenerPorAnteproyecto(idAnteproyecto, x => new RespuestaEmergenciaDTO
                {
                    Codigo = x.Codigo,
                    CodigoAnteproyecto = x.CodigoAnteproyecto,
                    pregunta1 = x.pregunta1,
                    pregunta2 = x.pregunta2,
                    pregunta3 = x.pregunta3,
                    pregunta4 = x.pregunta4,
                    pregunta5 = x.pregunta5,
                    pregunta6 = x.pregunta6,
                    pregunta7 = x.pregunta7,
                    pregunta8 = x.pregunta8,
                    pregunta9 = x.pregunta9,
                    pregunta10 = x.pregunta10,
                    pregunta11 = x.pregunta11,
                    pregunta12 = x.pregunta12,
                    pregunta13 = x.pregunta13,
                    pregunta24 = x.pregunta24,
                    pregunta25 = x.pregunta25,
                    pregunta26 = x.pregunta26,
                    pregunta27 = x.pregunta27
                });
                respuestaEmergencia = respuestaEmergencia ?? new RespuestaEmergenciaDTO();

                // Attachments are fetched by the answer record's Codigo, not by the project id;
                // with no answer found, this is the empty DTO's default Codigo.
                archivosEmergencia = archEmergenciaBL.ObtenerMultiplesPorID(respuestaEmergencia.Codigo, x => new ArchivoEmergenciaDTO
                {
                    Archivo = x.Archivo,
                    ArchivoNombre = x.ArchivoNombre
                });
                // A null list from BL becomes empty, so the Count and foreach below never see
                // null.
                archivosEmergencia = archivosEmergencia ?? new List<ArchivoEmergenciaDTO>();

            }

            var obtenerFiles = new Dictionary<string, string>();
            var obtenerFilesTuple = new Dictionary<Tuple<string, string>, string>();
            // Base URL is scheme, host and port plus ApplicationPath; a root app has
            // ApplicationPath "/" and keeps one slash, while "/app" gets a slash appended, giving
            // ".../app/".
            String host = context.Request.Url.GetLeftPart(UriPartial.Authority);
            var urlBase = host + context.Request.ApplicationPath;
            if (urlBase.Substring(urlBase.Length - 1) != "/")
                urlBase = urlBase + "/";

            var webFile = "DocumentosTMP/" + idAnteproyecto;

            var localFile = HttpContext.Current.Server.MapPath(@"~/" + webFile);
            // The folder is created only when there are attachments, but an existing folder from
            // an earlier request is still written into below.
            if (archivosEmergencia.Count() > 0 && !Directory.Exists(localFile))
            {
                Directory.CreateDirectory(localFile);
            }
            if (Directory.Exists(localFile))
            {
                // The trailing separator stops a sibling such as folder "123" from passing the
                // prefix test for folder "12".
                var carpeta = Path.GetFullPath(localFile).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                foreach (var item in archivosEmergencia)
                {
                    var rutaArchivo = Path.GetFullPath(Path.Combine(localFile, item.ArchivoNombre));
                    // Names that resolve outside the folder, for example through ".." segments,
                    // are not written and get no URL.
                    if (!rutaArchivo.StartsWith(carpeta, StringComparison.OrdinalIgnoreCase))
                    {
                        // Bytes are cleared so the skipped entry still appears in the JSON list,
                        // but without file content.
                        item.Archivo = null;
                        continue;
                    }
                    File.WriteAllBytes(rutaArchivo, item.Archivo);
                    // Dropping the bytes after writing keeps the file content out of the JSON
                    // body.
                    item.Archivo = null;
                    // The indexer lets a repeated name overwrite the earlier entry, and the file
                    // on disk is overwritten too, so the last one wins.
                    obtenerFiles[item.ArchivoNombre] = urlBase + webFile + "/" + item.ArchivoNombre;
                    // Keyed by the (name, URL) pair with the name as the value, then flattened
                    // below into item1, item2 and value.
                    obtenerFilesTuple[Tuple.Create(item.ArchivoNombre, urlBase + webFile + "/" + item.ArchivoNombre)] = item.ArchivoNombre;
                }
            }


            context.Response.ContentType = "application/json";
            // The "respuestaEmergencia" key carries the attachment list with null bytes, while the
            // answer fields go under "couchDatos".
            context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(new
            {
                files = obtenerFiles.Select(x => new { key = x.Key, value = x.Value }),
                filesTuple = obtenerFilesTuple.Select(x => new { item1 = x.Key.Item1, item2 = x.Key.Item2, value = x.Value }),
                respuestaEmergencia = archivosEmergencia,
                couchDatos = new
                {
                    Codigo = respuestaEmergencia.Codigo,
                    CodigoAnteproyecto = respuestaEmergencia.CodigoAnteproyecto,
                    pregunta1 = respuestaEmergencia.pregunta1,
                    pregunta2 = respuestaEmergencia.pregunta2,
                    pregunta3 = respuestaEmergencia.pregunta3,
                    pregunta4 = respuestaEmergencia.pregunta4,
                    pregunta5 = respuestaEmergencia.pregunta5,
                    pregunta6 = respuestaEmergencia.pregunta6,
                    pregunta7 = respuestaEmergencia.pregunta7,
                    pregunta8 = respuestaEmergencia.pregunta8,
                    pregunta9 = respuestaEmergencia.pregunta9,
                    pregunta10 = respuestaEmergencia.pregunta10,
                    pregunta11 = respuestaEmergencia.pregunta11,
                    pregunta12 = respuestaEmergencia.pregunta12,
                    pregunta13 = respuestaEmergencia.pregunta13,
                    pregunta24 = respuestaEmergencia.pregunta24,
                    pregunta25 = respuestaEmergencia.pregunta25,
                    pregunta26 = respuestaEmergencia.pregunta26,
                    pregunta27 = respuestaEmergencia.pregunta27
                }
            }));
        }


        private void ObtenerCombos(HttpContext context)
        {
            // Enum.GetValues returns every member sorted by underlying value; Id is that value
            // cast to byte and Nombre comes from EnumHelper.
            var listaTipoSector = Enum.GetValues(typeof(Entities.Enums.TipoSectorEnum)).Cast<Entities.Enums.TipoSectorEnum>().ToList();
            context.Response.ContentType = "application/json";
            context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(new { list = listaTipoSector.Select(x => new { Id = (byte)x, Nombre = EnumHelper.GetStringValue(x) }) }));
        }

        public bool IsReusable
        {
            // False makes ASP.NET create a new handler instance per request instead of sharing
            // one.
            get { return false; }
        }
    }
}
