/*
 * Script-callable page method that saves a DependenciaUMRDTO through BL.Dependencias and replies
 * with JSON shaped as {Message: ...}. An empty Message means success; otherwise it holds the
 * session-expired notice, the DependenciaException text or a generic error.
 */
using System;
using System.Web;
using System.Web.UI;
using Entities.DTO;
using BL;
using Newtonsoft.Json;
using Exceptions;

namespace MIR
{
    public partial class UMR : WebBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }


        [System.Web.Services.WebMethod]
        public static string Guardar(DependenciaUMRDTO item)
        {
            // Needed here because static page methods skip WebBase.OnLoad.
            if (HttpContext.Current.Session[SessionAdmin.SessionName] == null)
                return JsonConvert.SerializeObject(new { Message = "La sesión expiró, intente de nuevo" });
            var mensaje = string.Empty;
            var bl = new BL.Dependencias();

            try
            {
                bl.Guardar(item);
            }
            catch (DependenciaException ex)
            {
                // Only this exception type has its text passed on.
                mensaje = ex.Message;
            }
            catch (Exception)
            {
                mensaje = "Ocurrió un error, intente de nuevo";
            }

            var json = new { Message = mensaje };
            return JsonConvert.SerializeObject(json);
        }
    }
}
