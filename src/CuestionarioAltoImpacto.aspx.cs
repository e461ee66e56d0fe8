/*
 * Backs the high-impact questionnaire page with two page methods that answer in JSON.
 * GuardarTablas saves a list of proposed regulation actions through BL.AccionRegulacionPropuestas.
 * Guardar attaches uploaded files from the token folder under DocumentosTMP to the posted answer,
 * saves it through BL.RespuestasAltoImpacto with the session's user name, and returns the new
 * code. Both require the session entry that Login stores and report failures in Mensaje, which is
 * empty on success.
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
    public partial class CuestionarioAltoImpacto : WebBase
    {
        /// <summary>
        /// Resolves both paths fully and requires ruta to begin, ignoring case, with the base plus
        /// a separator. A token such as "..\x" resolves outside the base and returns false, as does
        /// a sibling folder like DocumentosTMP2.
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
        public static string GuardarTablas(List<AccionRegulacionPropuestaDTO> item)
        {
            HttpContext httpContext = HttpContext.Current;
            if (httpContext.Session[SessionAdmin.SessionName] == null)
            { return JsonConvert.SerializeObject(new { Mensaje = "La sesión expiró, intente de nuevo" }); }
            string error = string.Empty;
            BL.AccionRegulacionPropuestas blAccionRegulacionPropuesta = new BL.AccionRegulacionPropuestas();
            try
            { 
                // The whole posted list goes to the BL in one call. A RespuestaImpactoException
                // message is shown as is; other failures get the generic text.
                blAccionRegulacionPropuesta.Guardar(item);  
            }
             catch (RespuestaImpactoException dex)
            {
                error = dex.Message;
            }
            catch (Exception ex)
            {
                error = "Ocurrió un error, intente de nuevo";
            }

            return JsonConvert.SerializeObject(new { Mensaje = error });
            
        }

        [WebMethod]
        public static string Guardar(RespuestaAltoImpactoDTO item, string token, List<string>[] listFiles) 
        { 
            HttpContext httpContext = HttpContext.Current;
            object sesionUsuario = httpContext.Session[SessionAdmin.SessionName];
            int codigoRespuesta = 0;
            if (sesionUsuario == null) 
            { return JsonConvert.SerializeObject(new { Mensaje = "La sesión expiró, intente de nuevo" }); }
            // The session value is the user name Login stored; it travels to the BL together with
            // the answer.
            string usuario = sesionUsuario.ToString();
            string error = string.Empty;
            string carpetaTemporal = HttpContext.Current.Server.MapPath("~/DocumentosTMP/");
            string temporalPath = HttpContext.Current.Server.MapPath("~/DocumentosTMP/" + token);
            List<ArchivoAltoImpactoDTO> archivos = new List<ArchivoAltoImpactoDTO>();
            // An empty token leaves item.Archivos exactly as posted.
            if (token.Length > 0)
            {
                foreach (var archivo in listFiles)
                {
                    archivos.Add(new ArchivoAltoImpactoDTO() { ArchivoNombre = archivo[0] });
                }

                // With no posted names the folder is never read, and item.Archivos becomes an
                // empty list.
                if (archivos.Count > 0 && EstaEnCarpeta(carpetaTemporal, temporalPath) && Directory.Exists(temporalPath))
                {
                    foreach (string fullFileName in Directory.GetFiles(temporalPath))
                    {
                        String fileName = Path.GetFileName(fullFileName);
                        // The match is exact and case-sensitive on the bare name. Unlisted folder
                        // files are ignored, and for a name posted twice only the first entry gets
                        // bytes.
                        ArchivoAltoImpactoDTO altoImpactoArchivo = archivos.FirstOrDefault(x => x.ArchivoNombre == fileName);
                        if (altoImpactoArchivo != null)
                        {
                            altoImpactoArchivo.Archivo = File.ReadAllBytes(fullFileName);
                        }
                    }
                }

                item.Archivos = archivos;
            }

            BL.RespuestasAltoImpacto blRespuestaAltoImpacto = new BL.RespuestasAltoImpacto();
            

            try
            {
                codigoRespuesta = blRespuestaAltoImpacto.Guardar(item, usuario);
            }
            catch (RespuestaImpactoException dex)
            {
                error = dex.Message;
            }
            catch (Exception ex)
            {
                error = "Ocurrió un error, intente de nuevo";
            }

            // Codigo stays 0 whenever saving throws.
            return JsonConvert.SerializeObject(new { Mensaje = error, Codigo = codigoRespuesta });
        }

    }
}
