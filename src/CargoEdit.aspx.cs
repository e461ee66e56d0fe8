/*
 * Backs the position edit page with one page method, Guardar. It checks the login session entry,
 * passes the posted CargoDTO to BL.Cargos and returns JSON whose Mensaje is empty on success.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Entities;
using Entities.DTO;
using Exceptions;
using Newtonsoft.Json;

using System.Web.Services;

namespace MIR
{
    public partial class CargoEdit : WebBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        [WebMethod]
        public static string Guardar(CargoDTO item)
        {
            if (HttpContext.Current.Session[SessionAdmin.SessionName] == null)
                return JsonConvert.SerializeObject(new { Mensaje = "La sesión expiró, intente de nuevo" });
            string error = string.Empty;
            BL.Cargos blCargo = new BL.Cargos();
            try
            {
                blCargo.Guardar(item);
            }
            catch (CargoException dex)
            {
                // A CargoException's own message reaches the user; any other failure yields a
                // fixed generic text.
                error = dex.Message;
            }
            catch (Exception ex)
            {
                error = "Ocurrió un error, intente de nuevo";
            }

            return JsonConvert.SerializeObject(new { Mensaje = error });
        }
    }
}
