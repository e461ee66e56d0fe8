/*
 * Exposes static page methods that check the admin session, pass the posted data to
 * BL.ActualizacionPeriodicas and return a JSON string. When the session is missing, each method
 * returns early with an expiry message under Resultado. An ActualizacionException's message goes
 * back to the caller, and any other error becomes a generic message. Guardar also reads files from
 * a temporary folder named by the token and attaches their bytes to the item before saving.
 */
using BL;
using Entities;
using Entities.DTO;
using Exceptions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Services;

namespace MIR
{
    public class ActualizacionPeriodicaEdit : WebBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Returns Resultado as an empty string on success, otherwise the error text.
        /// </summary>
        [WebMethod]
        public static string ActualizarEstatus(ActualizacionPeriodicaDTO item)
        {
            if (HttpContext.Current.Session[SessionAdmin.SessionName] == null)
                return JsonConvert.SerializeObject(new { Resultado = "La sesión expiró, intente de nuevo" });
            String Resultado = String.Empty;

            var dal = new BL.ActualizacionPeriodicas();

            try
            {
                dal.ActualizarEstatus(item);
            }
            catch (ActualizacionException ex)
            {
                Resultado = ex.Message;

            }
            catch
            {
                Resultado = "Ocurrió un error, intente de nuevo";
            }
            return JsonConvert.SerializeObject(new { Resultado = Resultado });
        }

        /// <summary>
        /// listFiles holds one list per expected file, with the file name at index 0. Its JSON
        /// carries Mensaje and the int from BL Guardar, except on session expiry, where only a
        /// string Resultado is returned.
        /// </summary>
        [WebMethod]
        public static string Guardar(ActualizacionPeriodicaDTO item, string token, List<string>[] listFiles)
        {
            HttpContext contexto = HttpContext.Current;//cached instance
            // Read before the session check, and the ?. operator keeps this from throwing when the
            // session is missing.
            string Login = HttpContext.Current.Session[SessionAdmin.SessionName]?.ToString();
            object session = contexto.Session[SessionAdmin.SessionName];
            int Resultado = 0;

            if (session == null)
            {
                return JsonConvert.SerializeObject(new { Resultado = "La sesión expiró, intente de nuevo" });
            }

            string Mensaje = String.Empty;

            var strPathBase = HttpContext.Current.Server.MapPath("~/DocumentosTMP/");
            var strPathDoc = HttpContext.Current.Server.MapPath("~/DocumentosTMP/" + token);
            List<ArchivoActualizacionDTO> documentos = new List<ArchivoActualizacionDTO>();
            // With an empty token, no files are gathered and item.Archivos is left as it came in.
            if (token.Length > 0)
            {
                foreach (List<string> list in listFiles)
                {
                    documentos.Add(new ArchivoActualizacionDTO { ArchivoNombre = list[0] });
                }
                // Files are read only when the token folder resolves strictly below DocumentosTMP,
                // so a token such as "..\x" is ignored.
                if (documentos.Count > 0 && RutaDentroDeBase(strPathDoc, strPathBase) && Directory.Exists(strPathDoc))
                {
                    foreach (string file in Directory.GetFiles(strPathDoc))
                    {
                        String fileName = Path.GetFileName(file);
                        // Names must match exactly, including case. Files with no matching entry
                        // are skipped, and entries with no file keep Archivo unset.
                        var ArchivoActualizacion = documentos.FirstOrDefault(x => x.ArchivoNombre == fileName);
                        if (ArchivoActualizacion != null)
                        {
                            ArchivoActualizacion.Archivo = File.ReadAllBytes(file);
                        }
                    }
                }

                item.Archivos = documentos;
            }
            var dal = new BL.ActualizacionPeriodicas();
            try
            {
                Resultado = dal.Guardar(item, Login);
            }
            catch (ActualizacionException ex)
            {
                Mensaje = ex.Message;
            }
            catch
            {
                Mensaje = "Ocurrió un error, intente de nuevo";
            }
            return JsonConvert.SerializeObject(new { Mensaje = Mensaje, Resultado = Resultado });
        }

        /// <summary>
        /// Both paths get one trailing separator so that a sibling such as "DocumentosTMPx" fails
        /// the prefix test. The length check rejects the base itself, for example a token of "."
        /// that resolves back to DocumentosTMP.
        /// </summary>
        private static bool RutaDentroDeBase(string ruta, string rutaBase)
        {
            char[] separadores = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            string baseCompleta = Path.GetFullPath(rutaBase).TrimEnd(separadores) + Path.DirectorySeparatorChar;
            string rutaCompleta = Path.GetFullPath(ruta).TrimEnd(separadores) + Path.DirectorySeparatorChar;
            return rutaCompleta.Length > baseCompleta.Length
                && rutaCompleta.StartsWith(baseCompleta, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Follows the same session and error pattern as ActualizarEstatus, but for the AIR code.
        /// </summary>
        [WebMethod]
        public static string ActualizarAirActualizacionPeriodica(AIRDTO item)
        {
            if (HttpContext.Current.Session[SessionAdmin.SessionName] == null)
                return JsonConvert.SerializeObject(new { Resultado = "La sesión expiró, intente de nuevo" });
            String Resultado = String.Empty;

            var dal = new BL.ActualizacionPeriodicas();

            try
            {
                dal.ActualizarCodigoAir(item);
            }
            catch (ActualizacionException ex)
            {
                Resultado = ex.Message;

            }
            catch
            {
                Resultado = "Ocurrió un error, intente de nuevo";
            }
            return JsonConvert.SerializeObject(new { Resultado = Resultado });
        }
    }
}
