/*
 * Answers HTTP requests for dependency data with JSON, choosing one of four private handlers from
 * the "method" request value. Each handler creates a Dependencias object and passes it a lambda
 * that turns entities into DTOs. It then writes an anonymous object serialized with Json.NET.
 * Single-record lookups replace a null result with an empty DTO, so the client gets an object with
 * default field values instead of null. List lookups are sorted by Nombre and wrapped in a "data"
 * property.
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
    /// IReadOnlySessionState lets the handler read session data without taking the session write
    /// lock.
    /// </summary>
    public class DependenciaHandler : IHttpHandler, IReadOnlySessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            // If the method value is missing or matches no branch, no handler runs and this code
            // writes nothing to the response.
            string method = context.Request["method"];
            if (method == "ObtenerDependencias")
            {
                ObtenerDependencias(context); return;
            }
            if (method == "GetDependencia")
            {
                ObtenerDependencia(context); return;
            }
            if (method == "GetDependenciaUMR")
            {
                ObtenerDependenciaUMR(context); return;
            }
            if (method == "ObtenerPorSecretaria")
            {
                ObtenerDependenciasPorSecretaria(context); return;
            }
        }

        private void ObtenerDependencia(HttpContext context)
        {
            var request = context.Request;
            // The id must fit in a byte (0–255). A value such as "300" or "abc" fails the parse,
            // so no query runs and an empty DTO with default fields is serialized.
            byte codigoDependencia = 0;

            DependenciaDTO dependencia = new DependenciaDTO();
            if (byte.TryParse(request["args[id]"], out codigoDependencia))
            {
                var dependencias = new Dependencias();
                dependencia = dependencias.ObtenerPorID(
                        codigoDependencia,
                        x => new DependenciaDTO
                        {
                            Codigo = x.Codigo,
                            Descripcion = x.Descripcion,
                            Nombre = x.Nombre,
                            CodigoSecretaria = x.CodigoSecretaria,
                            CodigoUsuarioEnlace = x.CodigoUsuarioEnlace,
                            CodigoUsuarioTitular = x.CodigoUsuarioTitular
                        }
                    );
                // A null result is replaced here so the property reads in the serialization below
                // don't throw.
                if (dependencia == null)
                    dependencia = new DependenciaDTO();  
            }
           

            // The anonymous object fixes the JSON field names and order, separately from the DTO's
            // own shape.
            context.Response.ContentType = "application/json";
            context.Response.Write(JsonConvert.SerializeObject(
                new
                {
                    Codigo = dependencia.Codigo,
                    Descripcion = dependencia.Descripcion,
                    CodigoSecretaria = dependencia.CodigoSecretaria,
                    Nombre = dependencia.Nombre,
                    CodigoUsuarioTitular = dependencia.CodigoUsuarioTitular,
                    CodigoUsuarioEnlace = dependencia.CodigoUsuarioEnlace
                }));
        }

        private void ObtenerDependenciaUMR(HttpContext context)
        {
            // This lookup ignores the request arguments and always asks for record 1.
            byte codigoUMR = 1;

            DependenciaUMRDTO dependencia = new DependenciaUMRDTO();
            var dependencias = new Dependencias();
            // This uses the same ObtenerPorID call as the single lookup, but the lambda builds a
            // DependenciaUMRDTO with only Codigo and CodigoDependencia.
            dependencia = dependencias.ObtenerPorID(
                    codigoUMR,
                    x => new DependenciaUMRDTO
                    {
                        Codigo = x.Codigo,
                        CodigoDependencia = x.CodigoDependencia
                    }
                );
            if (dependencia == null)
                dependencia = new DependenciaUMRDTO();

            context.Response.ContentType = "application/json";
            context.Response.Write(JsonConvert.SerializeObject(
                new
                {
                    Codigo = dependencia.Codigo,
                    CodigoDependencia = dependencia.CodigoDependencia
                }));
        }

        private void ObtenerDependencias(HttpContext context)
        {
            var dependencias = new Dependencias();

            var dependenciaDTO = new List<DependenciaDTO>();
  
            // Filter is given only the projection, so every record it returns is listed.
            // Secretaria is copied as a whole object because the output below reads its Nombre.
            dependenciaDTO = dependencias.Filter(x => new DependenciaDTO
                                                            {
                                                                Codigo = x.Codigo,
                                                                Nombre = x.Nombre,
                                                                Secretaria = x.Secretaria,
                                                                Descripcion = x.Descripcion
                                                            }
                                                        )
                                                .OrderBy(x => x.Nombre).ToList();


            context.Response.ContentType = "application/json";
            // Each item's Codigo becomes CodigoDependencia and Secretaria is reduced to its
            // Nombre, which gives the client a flat array under "data".
            context.Response.Write(JsonConvert.SerializeObject(
                new
                {
                    data = dependenciaDTO.Select(x => new
                    {
                        CodigoDependencia = x.Codigo,
                        Nombre = x.Nombre,
                        Secretaria = x.Secretaria.Nombre,
                        Descripcion = x.Descripcion
                    }).ToList()
                }));
        }

        private void ObtenerDependenciasPorSecretaria(HttpContext context)
        {
            var request = context.Request;
            short codigoSecretaria = 0;

            // The parse result is not checked, so a missing or invalid id leaves codigoSecretaria
            // at 0 and the query below runs with 0.
            short.TryParse(request["args[id]"], out codigoSecretaria);

            var dependencias = new Dependencias();

            var dependenciaDTO = new List<DependenciaDTO>();

            dependenciaDTO = dependencias.ObtenerPorSecretaria(
                                            codigoSecretaria,
                                            x => new DependenciaDTO
                                            {
                                                Codigo = x.Codigo,
                                                Nombre = x.Nombre,
                                                Secretaria = x.Secretaria,
                                                Descripcion = x.Descripcion
                                            }
                                        )
                                        .OrderBy(x => x.Nombre).ToList();


            context.Response.ContentType = "application/json";
            // The output has the same shape as ObtenerDependencias: a "data" array of flat items.
            context.Response.Write(JsonConvert.SerializeObject(
                new
                {
                    data = dependenciaDTO.Select(x => new
                    {
                        CodigoDependencia = x.Codigo,
                        Nombre = x.Nombre,
                        Secretaria = x.Secretaria.Nombre,
                        Descripcion = x.Descripcion
                    }).ToList()
                }));
        }

        /// <summary>
        /// Returning false makes ASP.NET create a new handler instance for each request instead of
        /// reusing one.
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
