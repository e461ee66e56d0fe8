/*
 * Ends the user's login. Loading the page runs CloseSession, which logs the user, discards the
 * session, signs out of forms authentication and redirects to the configured login URL.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;

namespace MIR
{

    public partial class CerrarSesion : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            CloseSession();
        }

        [System.Web.Services.WebMethod]
        public static void CloseSession()
        {
            HttpContext context = HttpContext.Current;
            HttpSessionState session = context.Session;
            // With no stored user, logging and session cleanup are skipped, but sign-out and
            // redirect still happen.
            if (session[SessionAdmin.SessionName] != null)
            {
                LoggerL.Logger log = new LoggerL.Logger();
                log.Info("Usuario cerró sesión correctamente", session[SessionAdmin.SessionName].ToString());

                session.Abandon();
                session.Clear();
                // Replaces the session cookie with an empty value so the browser stops sending the
                // abandoned id.
                context.Response.Cookies.Add(new HttpCookie("ASP.NET_SessionId", ""));
            }

            FormsAuthentication.SignOut();
            context.Response.Redirect(FormsAuthentication.LoginUrl);
            context.Response.End();
        }
    }
}
