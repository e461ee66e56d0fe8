/*
 * Answers HTTP requests with JSON built from the Cargos business layer, choosing the action by the
 * "method" request value. One branch returns every record sorted by Nombre and wrapped under a
 * data property. The other returns a single bare object looked up by a byte id. Both branches
 * project entities to CargoDTO and then emit only Codigo, Descripcion and Nombre.
 */
using BL;
using Entities;
using Entities.DTO;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.SessionState;
namespace MIR.Handlers
{
    /// <summary>
    /// Descripción breve de CargoHandler
    /// </summary>
    public class CargoHandler : IHttpHandler, IReadOnlySessionState, IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            // The indexer searches query string, form, cookies and server variables, so the value
            // may come from GET or POST. A missing or unknown method matches neither branch, and
            // the response body stays empty.
            string method = context.Request["method"];

            if (method == "ObtenerCargos")
            {
                ObtenerCargos(context);
            }

            if (method == "GetCargo")
            {
                ObtenerCargo(context);
            }
        }

        private void ObtenerCargo(HttpContext context)
        {
            var request = context.Request;

            byte id;
            CargoDTO cargo = new CargoDTO();

            // The id must fit a byte (0 to 255). Text such as "300" or "abc" fails to parse, and
            // the default-valued CargoDTO created above is serialized instead.
            if (byte.TryParse(request["args[id]"], out id))
            {
                var bl = new Cargos();

                cargo = bl.ObtenerPorID(id, x => new CargoDTO
                {
                    Codigo = x.Codigo,
                    Descripcion = x.Descripcion,
                    Nombre = x.Nombre
                });

                // A lookup miss is replaced with an empty DTO so the serialization below never
                // dereferences null.
                if (cargo == null)
                {
                    cargo = new CargoDTO();
                }
            }

            context.Response.ContentType = "application/json";
            context.Response.Write(JsonConvert.SerializeObject(new { cargo.Codigo, cargo.Descripcion, cargo.Nombre }));
        }

        private void ObtenerCargos(HttpContext context)
        {
            var bl = new Cargos();

            List<CargoDTO> cargos = new List<CargoDTO>();

            cargos = bl.Filter(x => new CargoDTO
            {
                Codigo = x.Codigo,
                Nombre = x.Nombre,
                Descripcion = x.Descripcion
            }).OrderBy(x => x.Nombre).ToList();

            context.Response.ContentType = "application/json";
            // The list is nested under data, whereas ObtenerCargo writes its object directly at
            // the top level.
            context.Response.Write(JsonConvert.SerializeObject(
                new
                {
                    data = cargos.Select(x => new { x.Codigo, x.Nombre, x.Descripcion }).ToList()
                }
            ));
        }

        public bool IsReusable
        {
            get
            {
                // Returning false makes ASP.NET create a fresh handler instance for each request.
                return false;
            }
        }
    }
}
