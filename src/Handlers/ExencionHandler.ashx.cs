/*
 * Returns one exemption record and its attached files as JSON. ObtenerExencion loads the record
 * and its file rows by a byte id, writes each file's bytes into DocumentosTMP/<id> under the
 * application root, and clears the bytes from the DTO. It then replies with public URLs for the
 * written files together with the record's answers. The reply always carries all four sections,
 * falling back to empty objects and lists when the id does not parse or nothing is found.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.SessionState;

using Newtonsoft.Json;

using MIR.Helpers;

using Entities;
using Entities.DTO;

namespace MIR.Handlers
{
    public class ExencionHandler : IHttpHandler, IRequiresSessionState, IReadOnlySessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            string method = context.Request["method"];

            if (method == "ObtenerExencion")
            {
                ObtenerExencion(context);
            }
        }

        private void ObtenerExencion(HttpContext context)
        {
            var request = context.Request;

            byte id;
            ExencionDTO exencion = new ExencionDTO();
            List<ArchivoExencionDTO> archivos = new List<ArchivoExencionDTO>();

            // When parsing fails, id stays 0, so the folder below becomes DocumentosTMP/0 even
            // though no rows were loaded.
            if (byte.TryParse(request["args[id]"], out id))
            {
                var nBLExencion = new BL.Exenciones();
                var nBLArchivoExencion = new BL.ArchivosExenciones();

                exencion = nBLExencion.ObtenerPorID(id, x => new ExencionDTO
                {
                    pregunta1 = x.pregunta1,
                    Codigo = x.Codigo,
                    pregunta2 = x.pregunta2,
                    publicacion = x.publicacion,
                    autorizado = x.autorizado
                });

                if (exencion == null)
                {
                    exencion = new ExencionDTO();
                }

                archivos = nBLArchivoExencion.ObtenerMultiplesPorID(id, x => new ArchivoExencionDTO
                {
                    Archivo = x.Archivo,
                    ArchivoNombre = x.ArchivoNombre,
                });

                if (archivos == null)
                {
                    archivos = new List<ArchivoExencionDTO>();
                }
            }

            Dictionary<string, string> respuestaNombres = new Dictionary<string, string>();
            Dictionary<Tuple<string, string>, string> respuestaID = new Dictionary<Tuple<string, string>, string>();

            var path = request.Url.GetLeftPart(UriPartial.Authority) + request.ApplicationPath;

            if (path.Substring(path.Length - 1) != "/")
            {
                path = path + '/';
            }

            var pathDirectory = "DocumentosTMP/" + id.ToString();
            var pathTemp = HttpContext.Current.Server.MapPath("~/" + pathDirectory);

            // The folder is created only when there are files to write, but an already existing
            // folder is still entered with an empty list.
            if (archivos.Count() > 0 && !Directory.Exists(pathTemp))
            {
                Directory.CreateDirectory(pathTemp);
            }

            if (Directory.Exists(pathTemp))
            {
                // The path is given exactly one trailing separator so the prefix test below cannot
                // match a sibling folder, such as DocumentosTMP\12 when the id is 1.
                var directorioTemp = Path.GetFullPath(pathTemp).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

                foreach (ArchivoExencionDTO item in archivos)
                {
                    var rutaArchivo = Path.GetFullPath(Path.Combine(pathTemp, item.ArchivoNombre));

                    // A name that resolves outside the id folder, for example one containing
                    // "..\", is neither written nor listed, but its bytes are still cleared.
                    if (!rutaArchivo.StartsWith(directorioTemp, StringComparison.OrdinalIgnoreCase))
                    {
                        item.Archivo = null;
                        continue;
                    }

                    File.WriteAllBytes(rutaArchivo, item.Archivo);

                    // Clearing Archivo keeps the raw bytes out of the serialized archivos list,
                    // which then carries only the names.
                    item.Archivo = null;
                    // Both maps are keyed by file name (the URL is derived from it), so duplicate
                    // names overwrite: the later file wins on disk and in the reply.
                    respuestaNombres[item.ArchivoNombre] = path + pathDirectory + "/" + item.ArchivoNombre;
                    respuestaID[Tuple.Create(item.ArchivoNombre, path + pathDirectory + "/" + item.ArchivoNombre)] = item.ArchivoNombre;
                }
            }

            context.Response.ContentType = "application/json";
            context.Response.Write(JsonConvert.SerializeObject(new
            {
                rutasArchivos = respuestaNombres.Select(x => new { nombre = x.Key, url = x.Value }),
                rutasArchivosLinks = respuestaID.Select(x => new { nombre = x.Key.Item1, url = x.Key.Item2, value = x.Value }),
                archivos = archivos,
                valores = new
                {
                    codigo = exencion.Codigo,
                    pregunta1 = exencion.pregunta1,
                    pregunta2 = exencion.pregunta2,
                    publicacion = exencion.publicacion,
                    autorizado = exencion.autorizado
                }
            }));
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
