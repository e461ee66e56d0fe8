/*
 * Script-callable page method that saves a secretaria record and replies with JSON shaped as
 * {Message: ...}. An empty Message means the save succeeded; otherwise it carries the
 * session-expired notice, the SecretariaException text or a generic error.
 */
using System;
using System.Web;
using System.Web.UI;
using MIR;
using Newtonsoft.Json;
using Entities.DTO;
using Exceptions;

namespace MIR
{
    public partial class SecretariaEdit : WebBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        [System.Web.Services.WebMethod]
        public static string Guardar(SecretariaDTO item)
        {
            // Checked here because static page methods do not run WebBase.OnLoad.
            if (HttpContext.Current.Session[SessionAdmin.SessionName] == null)
                return JsonConvert.SerializeObject(new { Message = "La sesión expiró, intente de nuevo" });
            var mensaje = string.Empty;
            var bl = new BL.Secretarias();

            try
            {
                bl.Guardar(item);
            }
            catch (SecretariaException ex)
            {
                // Business-rule failures pass their own text to the client.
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
