/*
 * Serves JSON lists of proposed regulation actions to a client table, using one of three filters
 * (high impact, moderate impact, emergency) chosen by the "method" request value. ProcessRequest
 * hands the request to one private method. That method parses three short arguments, calls the
 * matching filter on a new AccionRegulacionPropuestas with a projection into
 * AccionRegulacionPropuestaDTO, and writes the rows wrapped in an object under "data". The three
 * methods differ only in the filter they call and in which questionnaire-code property they copy
 * and emit. No state is kept between requests or shared across the methods.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using BL;

namespace MIR.Handlers
{
    /// <summary>
    /// Descripción breve de AccionRegulacionPropuestaHandler
    /// </summary>
    public class AccionRegulacionPropuestaHandler : IHttpHandler, IReadOnlySessionState, IRequiresSessionState
    {

        /// <summary>
        /// The three checks are separate ifs, not else-if, but the names are distinct, so at most
        /// one branch runs. If "method" is missing or matches none of them, nothing is written and
        /// the response body stays empty.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            //link de referencia https://www.codeproject.com/Articles/346289/DataTable-Handler-Client-and-Server-side-paging-s
            //context es lo que viene desde el cliente (en este caso datatabla) y response son los datos que se le mandan al cliente
            string method = context.Request["method"];

            if (method == "ObtenerAccionRegulacionPropuestasAltoImpacto")
            {
                ObtenerAccionRegulacionPropuestasAltoImpacto(context);
            }

            if (method == "ObtenerAccionRegulacionPropuestasModeradoImpacto")
            {
                ObtenerAccionRegulacionPropuestasModeradoImpacto(context);
            }

            if (method == "ObtenerAccionRegulacionPropuestasEmergencia")
            {
                ObtenerAccionRegulacionPropuestasEmergencia(context);
            }

        }


        /// <summary>
        /// Returns high impact rows. The JSON key for the questionnaire code is
        /// CodigoCuestionarioAltoimpacto, taken from the member name in the anonymous type, so the
        /// client must read that exact spelling.
        /// </summary>
        private void ObtenerAccionRegulacionPropuestasAltoImpacto(HttpContext context)
        {
            var request = context.Request;

            short id;

            // id is the only required argument. If it is missing, not numeric or outside the short
            // range (-32768 to 32767), TryParse fails and the method writes nothing at all, not
            // even an empty data array.
            if (short.TryParse(request["args[id]"], out id))
            {
                short TipoTramite;
                // The result of TryParse is ignored here, so a missing or invalid value leaves
                // TipoTramite at 0 and the filter still runs with 0. For example, args[id]=5 with
                // no args[Tipotramite] calls FilterAltoImpacto(5, 0, ...).
                short.TryParse(request["args[Tipotramite]"], out TipoTramite);

                short CodigoCuestionario;
                // Same fallback as TipoTramite: an unparsable or absent CodigoCuestionario is
                // passed to the filter as 0.
                short.TryParse(request["args[CodigoCuestionario]"], out CodigoCuestionario);

                // 1. create instance of BL class
                AccionRegulacionPropuestas bl = new AccionRegulacionPropuestas();
                // 2. data object to be returned
                List<Entities.DTO.AccionRegulacionPropuestaDTO> parentRecords = new List<Entities.DTO.AccionRegulacionPropuestaDTO>();

                // The lambda passed as the last argument decides which fields of each record are
                // copied into the DTO. A property left out of this initializer reaches the
                // serializer below as its default value.
                parentRecords = bl.FilterAltoImpacto(id, TipoTramite, CodigoCuestionario, x => new Entities.DTO.AccionRegulacionPropuestaDTO()
                {
                    Codigo = x.Codigo,
                    Accion = x.Accion,
                    NombredelTramite = x.NombredelTramite,
                    CodigoCuestionarioAltoimpacto = x.CodigoCuestionarioAltoimpacto,
                    Tipo = x.Tipo,
                    Vigencia = x.Vigencia,
                    MedioDePresentacion = x.MedioDePresentacion,
                    Requisitos = x.Requisitos,
                    Poblacion = x.Poblacion,
                    Ficta = x.Ficta,
                    Plazo = x.Plazo,
                    Homoclave = x.Homoclave,
                    Justificacion = x.Justificacion

                }).ToList();

                // 5. Return result to client
                context.Response.ContentType = "application/json";
                // Rows are projected again into anonymous objects, so the JSON carries only these
                // thirteen members, named exactly as listed. The wrapper object puts the rows
                // under a single data key, giving {"data": [ ... ]}.
                context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(
                    new
                    {
                        data = parentRecords.Select(x => new
                        {

                            x.Codigo,
                            x.Accion,
                            x.NombredelTramite,
                            x.CodigoCuestionarioAltoimpacto,
                            x.Tipo,
                            x.Vigencia,
                            x.MedioDePresentacion,
                            x.Requisitos,
                            x.Poblacion,
                            x.Ficta,
                            x.Plazo,
                            x.Homoclave,
                            x.Justificacion

                        }).ToList()
                    }));
            }
        }

        /// <summary>
        /// Same flow as the high impact method, but it calls FilterModeradoImpacto and copies and
        /// emits CodigoCuestionarioModeradoImpacto. The same rules hold: a bad id gives no output,
        /// and a bad Tipotramite or CodigoCuestionario is sent as 0.
        /// </summary>
        private void ObtenerAccionRegulacionPropuestasModeradoImpacto(HttpContext context)
        {
            var request = context.Request;

            short id;

            if (short.TryParse(request["args[id]"], out id))
            {
                short TipoTramite;
                short.TryParse(request["args[Tipotramite]"], out TipoTramite);

                short CodigoCuestionario;
                short.TryParse(request["args[CodigoCuestionario]"], out CodigoCuestionario);

                // 1. create instance of BL class
                AccionRegulacionPropuestas bl = new AccionRegulacionPropuestas();
                // 2. data object to be returned
                List<Entities.DTO.AccionRegulacionPropuestaDTO> parentRecords = new List<Entities.DTO.AccionRegulacionPropuestaDTO>();

                parentRecords = bl.FilterModeradoImpacto(id, TipoTramite, CodigoCuestionario, x => new Entities.DTO.AccionRegulacionPropuestaDTO()
                {
                    Codigo = x.Codigo,
                    Accion = x.Accion,
                    NombredelTramite = x.NombredelTramite,
                    CodigoCuestionarioModeradoImpacto = x.CodigoCuestionarioModeradoImpacto,
                    Tipo = x.Tipo,
                    Vigencia = x.Vigencia,
                    MedioDePresentacion = x.MedioDePresentacion,
                    Requisitos = x.Requisitos,
                    Poblacion = x.Poblacion,
                    Ficta = x.Ficta,
                    Plazo = x.Plazo,
                    Homoclave = x.Homoclave,
                    Justificacion = x.Justificacion

                }).ToList();

                // 5. Return result to client
                context.Response.ContentType = "application/json";
                // The questionnaire key in this response is CodigoCuestionarioModeradoImpacto, so
                // a client reading moderate impact rows needs that name rather than the high
                // impact one.
                context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(
                    new
                    {
                        data = parentRecords.Select(x => new
                        {

                            x.Codigo,
                            x.Accion,
                            x.NombredelTramite,
                            x.CodigoCuestionarioModeradoImpacto,
                            x.Tipo,
                            x.Vigencia,
                            x.MedioDePresentacion,
                            x.Requisitos,
                            x.Poblacion,
                            x.Ficta,
                            x.Plazo,
                            x.Homoclave,
                            x.Justificacion

                        }).ToList()
                    }));
            }
        }

        /// <summary>
        /// The emergency variant calls FilterEmergencia and emits CodigoCuestionarioEmergencia;
        /// otherwise it is identical. A change to argument parsing or to the output shape has to be
        /// repeated in all three methods to keep the responses consistent.
        /// </summary>
        private void ObtenerAccionRegulacionPropuestasEmergencia(HttpContext context)
        {
            var request = context.Request;

            short id;

            if (short.TryParse(request["args[id]"], out id))
            {
                short TipoTramite;
                short.TryParse(request["args[Tipotramite]"], out TipoTramite);

                short CodigoCuestionario;
                short.TryParse(request["args[CodigoCuestionario]"], out CodigoCuestionario);

                // 1. create instance of BL class
                AccionRegulacionPropuestas bl = new AccionRegulacionPropuestas();
                // 2. data object to be returned
                List<Entities.DTO.AccionRegulacionPropuestaDTO> parentRecords = new List<Entities.DTO.AccionRegulacionPropuestaDTO>();

                parentRecords = bl.FilterEmergencia(id, TipoTramite, CodigoCuestionario, x => new Entities.DTO.AccionRegulacionPropuestaDTO()
                {
                    Codigo = x.Codigo,
                    Accion = x.Accion,
                    NombredelTramite = x.NombredelTramite,
                    CodigoCuestionarioEmergencia = x.CodigoCuestionarioEmergencia,
                    Tipo = x.Tipo,
                    Vigencia = x.Vigencia,
                    MedioDePresentacion = x.MedioDePresentacion,
                    Requisitos = x.Requisitos,
                    Poblacion = x.Poblacion,
                    Ficta = x.Ficta,
                    Plazo = x.Plazo,
                    Homoclave = x.Homoclave,
                    Justificacion = x.Justificacion

                }).ToList();

                // 5. Return result to client
                context.Response.ContentType = "application/json";
                context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(
                    new
                    {
                        data = parentRecords.Select(x => new
                        {

                            x.Codigo,
                            x.Accion,
                            x.NombredelTramite,
                            x.CodigoCuestionarioEmergencia,
                            x.Tipo,
                            x.Vigencia,
                            x.MedioDePresentacion,
                            x.Requisitos,
                            x.Poblacion,
                            x.Ficta,
                            x.Plazo,
                            x.Homoclave,
                            x.Justificacion

                        }).ToList()
                    }));
            }
        }


        /// <summary>
        /// Returning false tells ASP.NET not to reuse this instance for later requests, so a new
        /// handler is created for each request. The handler holds no fields, so nothing would carry
        /// over between requests anyway.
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
