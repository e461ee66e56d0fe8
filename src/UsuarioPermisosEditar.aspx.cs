/*
 * Backs a page for editing one user's menu permissions through three script-callable methods.
 * ObtenerMenu returns every menu entry sorted by Orden, and ObtenerUsuario returns the full name
 * and per-menu read and write flags of the user named by the idUsuario query string. Guardar saves
 * the edited permission list. Only Guardar checks the session, and it reports failures in a
 * Message field.
 */
using BL;
using Entities;
using Entities.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace MIR
{
    public partial class UsuarioPermisosEditar : WebBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        [System.Web.Services.WebMethod]
        [System.Web.Script.Services.ScriptMethod(UseHttpGet = true, ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public static string ObtenerMenu()
        {

            var bl = new Menus();

            // Maps each menu to a DTO with a null AplicaSoloLectura turned into false, then to an
            // anonymous shape so the JSON holds only these five fields, ordered by Orden.
            var menu =
                bl.Filter(x => new MenuPorUsuarioDTO() {
                    Codigo = x.Codigo,
                    Descripcion = x.Descripcion,
                    Padre = x.Padre,
                    Orden = x.Orden,
                    AplicaSoloLectura = x.AplicaSoloLectura == null ? false : x.AplicaSoloLectura.Value
                })
                .Select(x => new
                {
                    Codigo = x.Codigo,
                    Descripcion = x.Descripcion,
                    Padre = x.Padre,
                    Orden = x.Orden,
                    AplicaSoloLectura = x.AplicaSoloLectura
                })
                .OrderBy(x => x.Orden);

            var json = new
            {
                Menu = menu
            };

            return JsonConvert.SerializeObject(json);
        }

        [System.Web.Services.WebMethod]
        [System.Web.Script.Services.ScriptMethod(UseHttpGet = true, ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public static string ObtenerUsuario()
        {
            // The id comes from the query string because these methods are called with HTTP GET.
            System.Web.HttpRequest Request = System.Web.HttpContext.Current.Request;

            short usuarioId = 0;
            var bl = new Usuarios();
            // These defaults stay when idUsuario is absent or does not parse as a short, whose
            // range is -32768 to 32767.
            UsuarioDTO usuario = new UsuarioDTO();
            List<UsuarioPermisoDTO> permisos = new List<UsuarioPermisoDTO>();

            if (short.TryParse(Request.QueryString["idUsuario"], out usuarioId))
            {
                // The name joins Nombre, ApellidoPaterno and ApellidoMaterno with single spaces,
                // and each permission keeps only its menu code and its read and write flags.
                usuario = bl
                    .ObtenerPorId(usuarioId, x => new UsuarioDTO()
                    {                        
                        Nombre = x.Nombre + " " + x.ApellidoPaterno + " " + x.ApellidoMaterno,
                        PermisosDTO = x.UsuarioPermiso
                        .Select(y => new UsuarioPermisoDTO{
                            CodigoMenu = y.CodigoMenu,
                            Escritura = y.Escritura,
                            Lectura = y.Lectura
                        })
                    });
            }

            // ToList turns the permissions into a concrete list before serialization, so the JSON
            // gets a plain array.
            var json = new
            {
                Nombre = usuario.Nombre,
                Permisos = usuario.PermisosDTO.Select(x => new
                {
                    CodigoMenu = x.CodigoMenu,
                    Escritura = x.Escritura,
                    Lectura = x.Lectura
                }).ToList()
            };

            return JsonConvert.SerializeObject(json);
        }

        [System.Web.Services.WebMethod]
        public static string Guardar(List<UsuarioPermiso> permisos)
        {
            // Unlike the two GET methods, saving requires a live session.
            if (HttpContext.Current.Session[SessionAdmin.SessionName] == null)
                return JsonConvert.SerializeObject(new { Message = "La sesión expiró, intente de nuevo" });
            var mensaje = string.Empty;
            var bl = new Usuarios();
            // On success Message stays null, and Codigo is never set here, so it serializes as 0.
            var datos = new Datos();

            try
            {
                bl.SavePermisos(permisos);
            }
            catch (Exception)
            {
                datos.Message = "Ocurrió un error, intente de nuevo";
            }

            return JsonConvert.SerializeObject(datos);
        }

        /// <summary>
        /// Response shape for Guardar, serialized as {Message, Codigo}.
        /// </summary>
        private class Datos
        {
            public string Message { get; set; }
            public short Codigo { get; set; }
        }
    }
}
