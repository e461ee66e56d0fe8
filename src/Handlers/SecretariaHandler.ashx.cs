/*
 * Serves JSON lookups of secretaria records over HTTP, choosing a branch by the "method" request
 * value. One branch returns every record projected to SecretariaDTO and sorted by Nombre, wrapped
 * in a "response" array. The other returns a single record looked up by a byte id. Both create a
 * Secretarias business object per call and share no state between requests.
 */
using MIR;
using BL;
using Entities.DTO;
using LoggerL;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.SessionState;

namespace MIR.Handlers
{
    /// <summary>
    /// Descripción breve de SecretariaHandler
    /// </summary>
    public class SecretariaHandler : IHttpHandler, IReadOnlySessionState, IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            // Any other or missing value matches neither branch, so the response is left empty.
            string method = context.Request["method"];

            if (method == "ObtenerSecretarias")
            {
                ObtenerSecretarias(context);
            }

            if (method == "GetSecretaria")
            {
                ObtenerSecretaria(context);
            }
        }

        private void ObtenerSecretaria(HttpContext context)
        {
            var request = context.Request;
            byte id = 0;

            SecretariaDTO secretaria = new SecretariaDTO();

            // An id that is missing, non-numeric or outside 0–255 (for example "300") fails the
            // parse, and the empty DTO created above is still written.
            if (byte.TryParse(request["args[id]"], out id))
            {
                Secretarias secretariasBL = new Secretarias();

                secretaria = secretariasBL.ObtenerPorID(id, (x) => new SecretariaDTO()
                {
                    Codigo = x.Codigo,
                    Descripcion = x.Descripcion,
                    Nombre = x.Nombre
                });

                // Replaces a null lookup result so the property reads below cannot throw.
                if (secretaria == null)
                    secretaria = new SecretariaDTO();
            }
            context.Response.ContentType = "application/json";
            // Keys are lowercase here, unlike the PascalCase keys of the list response.
            context.Response.Write(JsonConvert.SerializeObject(new
            {
                codigo = secretaria.Codigo,
                descripcion = secretaria.Descripcion,
                nombre = secretaria.Nombre
            }));
        }
        private void ObtenerSecretarias(HttpContext context)
        {
            Secretarias secretariasBL = new Secretarias();

            List<SecretariaDTO> secretarias = new List<SecretariaDTO>();
            
                secretarias = secretariasBL.Filter(x => new SecretariaDTO
                {
                    Codigo = x.Codigo,
                    Nombre = x.Nombre,
                    Descripcion= x.Descripcion
                })
                .OrderBy(x => x.Nombre).ToList();

            context.Response.ContentType = "application/json";
            context.Response.Write(JsonConvert.SerializeObject(
                new
                {
                    response = secretarias.Select(x => new 
                    { Codigo = x.Codigo
                    , Nombre = x.Nombre
                    , Descripcion = x.Descripcion
                    }).ToList()
                })
            );
        }

        /// <summary>
        /// Returning false makes ASP.NET create a new handler instance for each request.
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
