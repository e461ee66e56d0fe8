/*
 * Supplies four option lists as one JSON object. ObtenerCombos enumerates four enums and writes
 * each as an array of {value, Descripcion} pairs, where value is the member's number cast to byte
 * and Descripcion comes from GetStringValue.
 */
using System;
using System.Linq;
using System.Web;

using Entities;
using Entities.DTO;
using Entities.Enums;

using Newtonsoft.Json;
using MIR.Helpers;
using System.Web.SessionState;

namespace MIR.Handlers
{
    public class OpcionCalculadoraHandler : IHttpHandler, IReadOnlySessionState, IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            string method = context.Request["method"];

            // Any other or absent method value leaves the response body empty.
            if (method == "ObtenerCombos")
            {
                ObtenerCombos(context);
            }
        }

        private void ObtenerCombos(HttpContext context)
        {
            // Enum.GetValues returns members ordered by their numeric value, so each list arrives
            // in that order rather than declaration order.
            var tipoRegula = Enum.GetValues(typeof(TipoRegulacionEnum)).Cast<TipoRegulacionEnum>().ToList();
            var tipoOrden = Enum.GetValues(typeof(TipoOrdenamientoEnum)).Cast<TipoOrdenamientoEnum>().ToList();
            var tipoAIR = Enum.GetValues(typeof(TipoAIREnum)).Cast<TipoAIREnum>().ToList();
            var tipoAccion = Enum.GetValues(typeof(TipoAccionEnum)).Cast<TipoAccionEnum>().ToList();

            context.Response.ContentType = "application/json";
            context.Response.Write(JsonConvert.SerializeObject(new
            {
                tipoRegulacion = tipoRegula.Select(x => new { value = (byte)x , Descripcion = x.GetStringValue()}),
                tipoOrdenamiento = tipoOrden.Select(x => new { value = (byte)x, Descripcion = x.GetStringValue() }),
                tipoAIR = tipoAIR.Select(x => new { value = (byte)x, Descripcion = x.GetStringValue() }),
                tipoAccion = tipoAccion.Select(x => new { value = (byte)x, Descripcion = x.GetStringValue() })
            }));


        }

        /// <summary>
        /// Because this returns false, ASP.NET creates a fresh handler for every request; the
        /// handler keeps no fields.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
