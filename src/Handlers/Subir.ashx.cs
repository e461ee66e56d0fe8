/*
 * Checks the session first, then the method and token, and only then touches the disk. Each
 * failure sets a status code and a message and still falls through to the single JSON write at the
 * end.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.SessionState;
using Newtonsoft.Json;

namespace MIR.Handlers
{
    /// <summary>
    /// Recibe los archivos que una página sube antes de guardar: los deja en DocumentosTMP/{token}/ y contesta
    /// {Success, Message, token, archivos: [nombres]}. La página manda luego token y nombres a su Guardar.
    /// </summary>
    public class Subir : IHttpHandler, IReadOnlySessionState, IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            var request = context.Request;
            // Resolves to the nested Subir.Datos class, so Success starts false and archivos
            // starts empty.
            var response = new Datos();
            context.Response.ContentType = "application/json";

            if (context.Session == null || context.Session[SessionAdmin.SessionName] == null)
            {
                context.Response.StatusCode = 401;
                // Keeps forms authentication from turning the 401 into a login redirect, so the
                // page's script receives the JSON.
                context.Response.SuppressFormsAuthenticationRedirect = true;
                response.Message = "La sesión expiró, intente de nuevo";
            }
            else if (request.HttpMethod != "POST" || !Regex.IsMatch(request["token"] ?? "", "^[A-Za-z0-9-]{1,64}$"))
            {
                context.Response.StatusCode = 400;
                response.Message = "Token no válido";
            }
            else
            {
                response.token = request["token"];
                string carpeta = context.Server.MapPath("~/DocumentosTMP/" + response.token);
                // Does nothing if the folder exists, so several uploads with one token add to the
                // same folder and a repeated name overwrites the earlier file.
                Directory.CreateDirectory(carpeta);
                for (int i = 0; i < request.Files.Count; i++)
                {
                    HttpPostedFile archivo = request.Files[i];
                    // Sólo el nombre, sin la ruta que algunos navegadores mandan.
                    string nombre = archivo.FileName.Substring(archivo.FileName.LastIndexOfAny(new[] { '/', '\\' }) + 1);
                    // A name such as C:\docs\a.pdf has already been cut to a.pdf; names left
                    // empty, or equal to . or .., are skipped and not listed.
                    if (nombre.Length == 0 || nombre == "." || nombre == "..")
                        continue;
                    archivo.SaveAs(Path.Combine(carpeta, nombre));
                    response.archivos.Add(nombre);
                }
                response.Success = true;
            }

            context.Response.Write(JsonConvert.SerializeObject(response));
        }

        public bool IsReusable
        {
            // False, so ASP.NET does not reuse this instance for another request.
            get { return false; }
        }

        public class Datos
        {
            public bool Success { get; set; }
            public string Message { get; set; }
            public string token { get; set; }
            public List<string> archivos { get; set; } = new List<string>();
        }
    }
}
