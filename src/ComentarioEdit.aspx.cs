/*
 * Backs the comment edit page with two page methods that answer in JSON and log every failure.
 * Guardar marks the posted comment as an AIR comment, attaches at most one uploaded file from the
 * token folder under DocumentosTMP, and saves it through BL.ComentariosAIR. Actualizar publishes
 * an existing comment identified by draft-project code and sequence number. Unlike the other edit
 * pages, both return a bare serialized string, empty on success, rather than an object with
 * Mensaje.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Entities;
using Entities.DTO;
using Entities.Enums;
using Exceptions;
using Newtonsoft.Json;

using System.Web.Services;
using System.IO;
using LoggerL;

namespace MIR
{
    public partial class ComentarioEdit : WebBase
    {
        /// <summary>
        /// Resolves both paths fully and checks, ignoring case, that ruta starts with the base
        /// followed by a separator. A token of "..\x" resolves outside the base and gives false,
        /// and so does a sibling folder whose name merely begins with DocumentosTMP.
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
        public static string Guardar(AnteproyectoComentarioDTO item, string token, List<string>[] listFiles)
        {
            if (HttpContext.Current.Session[SessionAdmin.SessionName] == null)
                return JsonConvert.SerializeObject("La sesión expiró, intente de nuevo");
            BL.ComentariosAIR blComentario = new BL.ComentariosAIR();
            // Serves only as the set of posted names that folder files are checked against; these
            // entries are never sent to the BL.
            List<AnteproyectoComentarioDTO> archivos = new List<AnteproyectoComentarioDTO>();
            string error = string.Empty;
            string carpetaTemporal = HttpContext.Current.Server.MapPath("~/DocumentosTMP/");
            string temporalPath = HttpContext.Current.Server.MapPath("~/DocumentosTMP/" + token);
            // Set on the server so the saved comment is always typed AIR, whatever the client
            // posted.
            item.Tipo = TipoComentarioEnum.AIR;
            
            // An empty token skips the folder, so the comment is saved with whatever Archivo and
            // NombreArchivo were posted.
            if (token.Length > 0)
            {
                foreach (var archivo in listFiles)
                {
                    archivos.Add(new AnteproyectoComentarioDTO() { NombreArchivo = archivo[0] });
                }

                if (EstaEnCarpeta(carpetaTemporal, temporalPath) && Directory.Exists(temporalPath))
                {
                    foreach (string fullFileName in Directory.GetFiles(temporalPath))
                    {
                        String fileName = Path.GetFileName(fullFileName);
                        // Each listed folder file overwrites item.Archivo and NombreArchivo. If
                        // both a.pdf and b.pdf are listed and present, the comment keeps whichever
                        // one Directory.GetFiles returns last.
                        if (archivos.Any(x => x.NombreArchivo == fileName))
                        {
                            item.Archivo = File.ReadAllBytes(fullFileName);
                            item.NombreArchivo = fileName;
                        }
                    }
                }
            }

            try
            {
                // Both branches log the exception before choosing the text, so the full details
                // stay in the log while the user sees at most the business message.
                blComentario.Guardar(item);
            }
            catch (AnteproyectoException dex)
            {
                Logger log = new Logger();
                log.Error(dex);
                error = dex.Message;
            }
            catch (Exception ex)
            {
                Logger log = new Logger();
                log.Error(ex);
                error = "Ocurrió un error, intente de nuevo";
            }

            // Serializing the bare string yields a JSON string literal, for example "" on success.
            return JsonConvert.SerializeObject(error);
        }

        [WebMethod]
        public static string Actualizar(short codigoAnteproyecto, short consecutivo)
        {
            if (HttpContext.Current.Session[SessionAdmin.SessionName] == null)
                return JsonConvert.SerializeObject("La sesión expiró, intente de nuevo");
            BL.ComentariosAIR blComentario = new BL.ComentariosAIR();
            string error = string.Empty;
            try
            {
                blComentario.Publicar(codigoAnteproyecto, consecutivo);
            }
            catch (AnteproyectoException dex)
            {
                Logger log = new Logger();
                log.Error(dex);
                error = dex.Message;
            }
            catch (Exception ex)
            {
                Logger log = new Logger();
                log.Error(ex);
                error = "Ocurrió un error, intente de nuevo";
            }

            return JsonConvert.SerializeObject(error);
        }
    }
}
