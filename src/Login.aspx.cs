/*
 * Handles sign-in. A visitor who is already signed in is sent to default.aspx. ValidarUsuario
 * checks the credentials through BL.Usuarios and, on success, stores the user name in the session
 * entry that the other pages test before doing any work.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using System.Web.Services;
using Exceptions;

namespace MIR
{
    public partial class Login : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            var session = HttpContext.Current.Session;
            if (session != null)
            {
                if (session[SessionAdmin.SessionName] != null) {
                    // Passing true ends the current response, so the login page is not rendered
                    // for a signed-in user.
                    Response.Redirect("default.aspx", true);
                }
            }
        }

        [WebMethod]
        public static string ValidarUsuario(string usuario, string password)
        {
            var bl = new BL.Usuarios();
            var data = new Datos();
            // Defaults to failure, so bad credentials return Success false with a null Url.
            data.Success = false;

            if (bl.UserNamePassExist(usuario, password))
            {
                // This value is what later pages read back, and some of them pass it to the BL as
                // the user name.
                HttpContext.Current.Session[SessionAdmin.SessionName] = usuario;
                data.Success = true;
                data.Url = "default.aspx";
            }

            return JsonConvert.SerializeObject(data);
        }

        /// <summary>
        /// Shape of the JSON reply, for example {"Success":true,"Url":"default.aspx"}.
        /// </summary>
        private class Datos
        {
            public bool Success { get; set; }

            public string Url { get; set; }
        }
    }
}
