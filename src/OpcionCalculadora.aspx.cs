/*
 * Backs the OpcionCalculadora page with five page methods that the browser calls and that answer
 * in JSON. Each first requires the session entry that Login stores. They update an exemption's
 * status, call DropTablas on the proposed regulation actions for a short code, save an exemption
 * with files uploaded to a token folder under DocumentosTMP, and save emergency and
 * impact-calculator records. The three save methods also return the new record's code. Every
 * method reports failure as text in Mensaje, empty on success.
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
    public partial class OpcionCalculadora : WebBase
    {
        /// <summary>
        /// Resolves both paths fully and requires ruta to begin, ignoring case, with the base plus
        /// a separator. A token of "..\x" resolves outside DocumentosTMP and yields false, as does
        /// a sibling folder such as DocumentosTMP2.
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
        public static string ActualizarEstatusExencion(ExencionDTO item)
        {
            if (HttpContext.Current.Session[SessionAdmin.SessionName] == null)
                return JsonConvert.SerializeObject(new { Mensaje = "La sesión expiró, intente de nuevo" });
            string error = string.Empty;
            BL.Exenciones blExencion = new BL.Exenciones();
            try
            {
                // Only an ExencionException passes its message to the user; any other exception
                // becomes the generic text.
                blExencion.ActualizarEstatus(item);
            }
            catch (ExencionException dex)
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
        public static string DropTablas(short item)
        {
            if (HttpContext.Current.Session[SessionAdmin.SessionName] == null)
                return JsonConvert.SerializeObject(new { Mensaje = "La sesión expiró, intente de nuevo" });
            string error = string.Empty;
            BL.AccionRegulacionPropuestas blAccionRegulacionPropuesta = new BL.AccionRegulacionPropuestas();
            try
            {
                // The short argument goes straight to the BL. Only an AIRException message reaches
                // the client; anything else gets the generic text.
                blAccionRegulacionPropuesta.DropTablas(item);
            }
            catch (AIRException dex)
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
        public static string GuardarExencion(ExencionDTO item, string token, List<string>[] listFiles)
        {
            HttpContext httpContext = HttpContext.Current;
            object usuario = httpContext.Session[SessionAdmin.SessionName];
            // Stays 0 if saving throws, so the reply then pairs Codigo 0 with the error text.
            int codigoExencion = 0;
            if (usuario == null)
            {
                return JsonConvert.SerializeObject(new { Mensaje = "La sesión expiró, intente de nuevo" });
            }

            string error = string.Empty;
            string carpetaTemporal = HttpContext.Current.Server.MapPath("~/DocumentosTMP/");
            string temporalPath = HttpContext.Current.Server.MapPath("~/DocumentosTMP/" + token);
            List<ArchivoExencionDTO> archivos = new List<ArchivoExencionDTO>();
            // An empty token skips file handling and keeps item.Archivos as posted.
            if (token.Length > 0)
            {
                foreach (var archivo in listFiles)
                {
                    // Only the first string of each posted list is taken, as the file name.
                    archivos.Add(new ArchivoExencionDTO() { ArchivoNombre = archivo[0] });
                }

                // No posted names means the folder is never read and item.Archivos becomes an
                // empty list. A folder outside DocumentosTMP or a missing folder leaves the
                // entries without bytes.
                if (archivos.Count > 0 && EstaEnCarpeta(carpetaTemporal, temporalPath) && Directory.Exists(temporalPath))
                {
                    foreach (string fullFileName in Directory.GetFiles(temporalPath))
                    {
                        String fileName = Path.GetFileName(fullFileName);
                        // The bare name must match exactly, including case. Folder files not
                        // listed are ignored, and a duplicated name fills only its first entry.
                        ArchivoExencionDTO exencionArchivo = archivos.FirstOrDefault(x => x.ArchivoNombre == fileName);
                        if (exencionArchivo != null)
                        {
                            exencionArchivo.Archivo = File.ReadAllBytes(fullFileName);
                        }
                    }
                }

                item.Archivos = archivos;
            }

            BL.Exenciones blExencion = new BL.Exenciones();
            

            try
            {
                codigoExencion = blExencion.Guardar(item);
            }
            catch (ExencionException dex)
            {
                error = dex.Message;
            }
            catch (Exception ex)
            {
                error = "Ocurrió un error, intente de nuevo";
            }


            return JsonConvert.SerializeObject(new { Mensaje = error, Codigo =  codigoExencion });
        }

        [WebMethod]
        public static string GuardarEmergencia(EmergenciaDTO item)
        {
            if (HttpContext.Current.Session[SessionAdmin.SessionName] == null)
                return JsonConvert.SerializeObject(new { Mensaje = "La sesión expiró, intente de nuevo" });
            string error = string.Empty;
            int codigoEmergencia = 0;
            BL.Emergencias blEmergencia = new BL.Emergencias();
            try
            {
                // Emergency records take no uploaded files here; the DTO goes to BL.Emergencias as
                // posted, and an EmergenciaException message is relayed.
                codigoEmergencia = blEmergencia.Guardar(item);
            }
            catch (EmergenciaException dex)
            {
                error = dex.Message;
            }
            catch (Exception ex)
            {
                error = "Ocurrió un error, intente de nuevo";
            }

            return JsonConvert.SerializeObject(new { Mensaje = error, Codigo = codigoEmergencia });


        }

        [WebMethod]
        public static string GuardarCalculadora(CalculadoraImpactoDTO item)
        {
            if (HttpContext.Current.Session[SessionAdmin.SessionName] == null)
                return JsonConvert.SerializeObject(new { Mensaje = "La sesión expiró, intente de nuevo" });
            string error = string.Empty;
            int codigoCalculadoraImpacto = 0;
            
            BL.CalculadoraImpactos blCalculadoraImpacto = new BL.CalculadoraImpactos();
            try
            {
                // The calculator DTO is saved as posted. Codigo stays 0 on failure, and only a
                // CalculadoraImpactoException message is shown as is.
                codigoCalculadoraImpacto = blCalculadoraImpacto.Guardar(item);
            }
            catch (CalculadoraImpactoException dex)
            {
                error = dex.Message;
            }
            catch (Exception ex)
            {
                error = "Ocurrió un error, intente de nuevo";
            }

            return JsonConvert.SerializeObject(new { Mensaje = error, Codigo = codigoCalculadoraImpacto });


        }

    }
}
