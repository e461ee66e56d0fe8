/*
 * Answers a JSON request for the municipalities of one state. ProcessRequest dispatches on the
 * "method" field, and ObteneMunicipiosPorEstado reads the state id, asks BL.Estados for matching
 * rows projected to code and name, and writes them as {"data":[...]}.
 */
using System.Collections.Generic;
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
    public class EstadoHandler : IHttpHandler, IReadOnlySessionState, IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            string method = context.Request["method"];

            // Any other or absent method value leaves the response body empty.
            if (method == "ObteneMunicipiosPorEstado")
            {
                ObteneMunicipiosPorEstado(context);
            }
        }

        private void ObteneMunicipiosPorEstado(HttpContext context)
        {
            var request = context.Request;

            byte id;
            List<MunicipioDTO> municipios = new List<MunicipioDTO>();

            // The id must parse as a byte (0 to 255). A value such as "300", text, or a missing
            // args[id] skips the lookup, and the reply is {"data":[]}.
            if (byte.TryParse(request["args[id]"], out id))
            {
                var nBLEstado = new BL.Estados();

                municipios = nBLEstado.FilterMunicipio(id, x => new MunicipioDTO
                                                                    {
                                                                        Codigo = x.Codigo,
                                                                        Nombre = x.Nombre
                                                                    });
                
                // A null result is replaced with an empty list so the Select below always has a
                // list to project.
                if (municipios == null)
                {
                    municipios = new List<MunicipioDTO>();
                }
            }

            context.Response.ContentType = "application/json";
            context.Response.Write(JsonConvert.SerializeObject(new
            {
                data = municipios.Select(x => new { Codigo = x.Codigo, Nombre = x.Nombre })
            }));

        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
