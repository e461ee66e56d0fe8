/*
 * Page method that saves a user from a UsuarioDTO and returns a bare JSON string instead of an
 * object: empty on success, otherwise a message. UsuarioException and other exceptions are logged
 * and turned into messages, while entity validation failures are rethrown as a chain of
 * exceptions.
 */
using System;
using System.Web;
using System.Web.UI;
using MIR;
using Entities;
using BL;
using Newtonsoft.Json;
using Exceptions;
using Entities.DTO;
using System.Data.Entity.Validation;

namespace MIR
{
    public partial class UsuariosEdit : WebBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        [System.Web.Services.WebMethod]
        public static string Guardar(UsuarioDTO usuario)
        {
            // The expiry notice is serialized as a plain string, not as the {Message} object the
            // other pages use.
            if (HttpContext.Current.Session[SessionAdmin.SessionName] == null)
                return JsonConvert.SerializeObject("La sesión expiró, intente de nuevo");
            var bl = new Usuarios();

            string mensaje = "";

            try
            {
                bl.Save(usuario);
            }
            catch (UsuarioException ex)
            {
                // Logged before its text is shown to the client.
                new LoggerL.Logger().Error(ex);
                 mensaje = ex.Message;
            }
            catch (DbEntityValidationException ex)
            {
                // Each validation error wraps the previous exception. Two errors give
                // Invalid(second) → Invalid(first) → DbEntityValidationException, so the outermost
                // exception holds the last error.
                Exception raise = ex;
                foreach (var validationErrors in ex.EntityValidationErrors)
                {
                    foreach (var validationError in validationErrors.ValidationErrors)
                    {
                        var errorMessage = string.Format("{0}:{1}", validationErrors.Entry.Entity.ToString(), validationError.ErrorMessage);
                        // raise a new exception nesting
                        // the current instance as InnerException
                        raise = new InvalidOperationException(errorMessage, raise);
                    }
                }
                // Thrown from inside a catch, so the sibling catch (Exception) below does not
                // handle it and the client sees a failed call instead of a message.
                throw raise;
            }
            catch (Exception ex)
            {
                new LoggerL.Logger().Error(ex);
                mensaje = "Ocurrió un error, intente de nuevo";
            }

            return JsonConvert.SerializeObject(mensaje);
        }

    }
}
