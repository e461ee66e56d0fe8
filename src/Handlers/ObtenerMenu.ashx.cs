/*
 * Builds the navigation menu for the logged-in user as JSON. It takes the user key from session,
 * then loads the user and that user's permitted menu entries through BL.Usuarios. It adds only
 * those parent menus that some permitted entry points to and returns the merged list sorted by
 * Orden. Any exception becomes Success=false with a message rather than an error page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Entities.DTO;
using Newtonsoft.Json;
using System.Web.SessionState;

namespace MIR.Handlers
{
    public class ObtenerMenu : IHttpHandler, IReadOnlySessionState, IRequiresSessionState
    {

        public void ProcessRequest(HttpContext context)
        {
            // This is null when nobody is logged in; the ToString call below then throws inside
            // the try, and the reply reports failure.
            var idUsuario = context.Session[SessionAdmin.SessionName];
            var response = new Datos();
            response.Success = true;
            try
            {
               
                var usuario = new BL.Usuarios();
                var usuarioObteniendo = usuario.ObtenerPorUsuario(idUsuario.ToString(), x => new UsuarioDTO { Codigo = x.Codigo, Nombre = x.Nombre + " " + x.ApellidoPaterno + " " + x.ApellidoMaterno });
                var usuariosPermisos = usuario.ObtenerPermisosList(usuarioObteniendo.Codigo, x => new MenuPorUsuarioDTO
                {
                    Descripcion = x.Menu.Descripcion,
                    Escritura = x.Escritura,
                    Lectura = x.Lectura,
                    Orden = x.Menu.Orden,
                    Padre = x.Menu.Padre,
                    Url = x.Menu.Url

                });


                response.Usuario = usuarioObteniendo.Nombre;

                var menusPadres = usuario.ObtenerMenuPadre(x => new MenuPorUsuarioDTO
                {
                    Descripcion = x.Descripcion,
                    Escritura = false,
                    Orden = x.Orden,
                    Padre = x.Padre,
                    Url = x.Url
                });

                // A parent is kept only if its Orden equals some permission's Padre. For example,
                // permissions with Padre 2 and 5 keep parents 2 and 5 and drop every other parent.
                menusPadres.RemoveAll(x => !usuariosPermisos.Select(y => y.Padre).Contains(x.Orden));

                response.MenuPrincipal = usuariosPermisos.Union(menusPadres).OrderBy(x => x.Orden).ToList();
            }
            catch (Exception valex)
            {
                response.Success = false;
                // The inner exception's message is preferred when one exists, looking only one
                // level deep.
                if (valex.InnerException != null)
                {
                    response.Message = valex.InnerException.Message;
                }
                else
                {
                    response.Message = valex.Message;
                }
            }


            
            context.Response.ContentType = "application/json";
            context.Response.Write(JsonConvert.SerializeObject(response));
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// This is the reply shape; MenuPrincipal and Usuario stay null when loading fails before
        /// they are set.
        /// </summary>
        public class Datos
        {
            public bool Success { get; set; }
            public string Message { get; set; }
            public string Usuario { get; set; }
            public List<MenuPorUsuarioDTO> MenuPrincipal { get; set; }
        }
    }
}
