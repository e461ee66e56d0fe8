/*
 * Base page that runs on each load of a derived page. It disables caching and sends requests
 * without a session to the login page. It then checks the page's file name against the session
 * user's permissions and redirects to the default URL when access is denied. The login and default
 * pages are exempt from the permission check.
 */
using BL;
using Entities;
using System;
using System.Web;
using System.Web.UI;
using System.Web.Security;



namespace MIR
{
    public class WebBase : Page
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Drops earlier headers, then adds no-cache ones so browsers refetch instead of
            // reusing a stored copy.
            Response.ClearHeaders();
            Response.AddHeader("Cache-Control", "no-cache, no-store, max-age=0, must-revalidate");
            Response.AddHeader("Pragma", "no-cache");

            if (HttpContext.Current == null || HttpContext.Current.Session == null || HttpContext.Current.Session[SessionAdmin.SessionName] == null)
            {
                // A case-insensitive substring test keeps the login page itself from redirecting
                // back to itself.
                if (Request.Url.AbsolutePath.ToUpper().IndexOf(FormsAuthentication.LoginUrl.ToUpper()) < 0)
                {
                    FormsAuthentication.RedirectToLoginPage();
                    Response.End();
                    return;
                }
            }
            
            var url = string.Empty;
            var tempPath = Request.CurrentExecutionFilePath.Split('/');
            // Takes the last path segment, so /a/UsuarioList.aspx gives UsuarioList.aspx.
            var pagina = tempPath[tempPath.Length - 1];

            url = FormsAuthentication.DefaultUrl;

            tempPath = FormsAuthentication.LoginUrl.Split('/');
            var tempDefaultUrl = FormsAuthentication.DefaultUrl.Split('/');


            // Compares file names only, ignoring case, against the login and default pages.
            if (pagina.ToUpper() != tempPath[tempPath.Length - 1].ToUpper() &&
                pagina.ToUpper() != tempDefaultUrl[tempDefaultUrl.Length - 1].ToUpper())
            {
                var bl = new UsuariosPermisos();

                // The session value's string form is used as the user key, and Redirect(url, true)
                // ends the response.
                if (bl.ObtenerPermiso(pagina, HttpContext.Current.Session[SessionAdmin.SessionName].ToString()) == false)
                {
                    Response.Redirect(url, true);
                }
  
            }

        }
    }
}
