/*
 * Backs the draft-project edit page with two page methods that the browser calls and that answer
 * in JSON. Both first require the session entry that Login.ValidarUsuario stores, then pass the
 * posted AnteproyectoDTO to BL.Anteproyectos. Any failure becomes text in Mensaje, so an empty
 * Mensaje means success. Guardar also attaches uploaded files: it builds one entry per posted
 * name, fills in bytes from matching files in the DocumentosTMP subfolder named by the token, and
 * returns the saved record's code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Entities;
using Entities.DTO;
using Exceptions;
using Newtonsoft.Json;

using System.Web.Services;
using System.IO;

namespace MIR
{
    public partial class AnteproyectoEdit : WebBase
    {
        /// <summary>
        /// Resolves both paths to full form and requires ruta to start with the base plus a
        /// trailing separator, ignoring case. With base C:\app\DocumentosTMP and token "..\x", ruta
        /// becomes C:\app\x and the result is false. The added separator also rejects a sibling
        /// such as C:\app\DocumentosTMP2.
        /// </summary>
        private static bool EstaEnCarpeta(string carpetaBase, string ruta)
        {
            string baseCompleta = Path.GetFullPath(carpetaBase).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(ruta).StartsWith(baseCompleta, StringComparison.OrdinalIgnoreCase);
        }

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        [WebMethod]
        public static string ActualizarEstatus(AnteproyectoDTO item)
        {
            if (HttpContext.Current.Session[SessionAdmin.SessionName] == null)
                return JsonConvert.SerializeObject(new { Mensaje = "La sesión expiró, intente de nuevo" });
            string error = string.Empty;
            BL.Anteproyectos blAnteproyecto = new BL.Anteproyectos();
            try
            {
                blAnteproyecto.ActualizarEstatus(item);
            }
            catch (AnteproyectoException dex)
            {
                // A business-rule exception's message is passed to the user as is; any other
                // exception is replaced by a fixed generic text.
                error = dex.Message;
            }
            catch (Exception ex)
            {
                error = "Ocurrió un error, intente de nuevo";
            }

            return JsonConvert.SerializeObject(new { Mensaje = error });
        }

        [WebMethod]
        public static string Guardar(AnteproyectoDTO item, string token, List<string>[] listFiles)
        {
            HttpContext httpContext = HttpContext.Current;
            object usuario = httpContext.Session[SessionAdmin.SessionName];
            // Stays 0 if saving fails, so the client gets Codigo 0 next to the error text.
            int codigoAnteproyecto = 0;
            if (usuario == null)
            {
                return JsonConvert.SerializeObject(new { Mensaje = "La sesión expiró, intente de nuevo" });
            }

            string error = string.Empty;
            string carpetaTemporal = HttpContext.Current.Server.MapPath("~/DocumentosTMP/");
            string temporalPath = HttpContext.Current.Server.MapPath("~/DocumentosTMP/" + token);
            List<ArchivoAnteproyectoDTO> archivos = new List<ArchivoAnteproyectoDTO>();
            // An empty token skips all file handling and leaves item.Archivos as it was posted.
            if (token.Length > 0)
            {
                foreach (var archivo in listFiles)
                {
                    // Only the first string of each posted list is used, as the file name.
                    archivos.Add(new ArchivoAnteproyectoDTO() { ArchivoNombre = archivo[0] });
                }

                // Bytes are read only when the token folder resolves inside DocumentosTMP and
                // exists. Otherwise the listed names still go to the BL with no bytes assigned.
                if (EstaEnCarpeta(carpetaTemporal, temporalPath) && Directory.Exists(temporalPath))
                {
                    foreach (string fullFileName in Directory.GetFiles(temporalPath))
                    {
                        String fileName = Path.GetFileName(fullFileName);
                        // Matching is exact and case-sensitive on the bare name, and folder files
                        // that were not listed are ignored. If a name is posted twice, only its
                        // first entry receives the bytes.
                        ArchivoAnteproyectoDTO anteproyectoArchivo = archivos.FirstOrDefault(x => x.ArchivoNombre == fileName);
                        if (anteproyectoArchivo != null)
                        {
                            anteproyectoArchivo.Archivo = File.ReadAllBytes(fullFileName);
                        }
                    }
                }

                item.Archivos = archivos;
            }

            BL.Anteproyectos blAnteproyecto = new BL.Anteproyectos();

            try
            {
                codigoAnteproyecto = blAnteproyecto.Guardar(item);
            }
            catch (AnteproyectoException dex)
            {
                error = dex.Message;
            }
            catch (Exception ex)
            {
                error = "Ocurrió un error, intente de nuevo";
            }

            return JsonConvert.SerializeObject(new { Mensaje = error, Codigo = codigoAnteproyecto });
        }
    }
}
