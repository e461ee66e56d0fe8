/*
 * Handles client calls that save an AIR record, move it from one status to the next, and attach
 * uploaded files. Each call is a static web method that returns a JSON string. Every web method
 * first requires the admin session key. Some methods then look up the logged-in user's code and
 * the dependency where that user is Enlace, Titular or UMR, and reject the call with a message
 * when that role does not fit the stored trámite type. Before saving, several methods recompute
 * the elapsed-day counters from the record's dates, set Estatus, and pass the whole DTO to the
 * AIRS service. msj is empty when the save throws nothing; otherwise it carries the error text.
 */
using BL;
using Entities;
using Entities.DTO;
using Entities.Enums;
using MIR;
using Exceptions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.Services;

namespace MIR
{
    /// <summary>
    /// Page whose work is done by the static web methods. They share no instance state, and each
    /// call builds its own service objects.
    /// </summary>
    public class AIRList : WebBase
    {
        /// <summary>
        /// Has no body. The static page methods below are called by ASP.NET without running the
        /// page life cycle.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Tells whether dirBase is a folder strictly inside ~/DocumentosTMP. Both paths are
        /// resolved with GetFullPath, so segments such as ".." are normalized before the
        /// comparison. The comparison ignores case.
        /// </summary>
        private static bool DentroDeDirectorioTemporal(string dirBase)
        {
            char[] separadores = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            // Trimming and then adding exactly one separator makes both paths end the same way.
            // Because of this, a sibling folder such as DocumentosTMP2 does not pass the prefix
            // test.
            string raiz = Path.GetFullPath(HttpContext.Current.Server.MapPath("~/DocumentosTMP")).TrimEnd(separadores) + Path.DirectorySeparatorChar;
            string ruta = Path.GetFullPath(dirBase).TrimEnd(separadores) + Path.DirectorySeparatorChar;
            // Requiring a longer path excludes the root itself, so an empty token, which maps to
            // the root, returns false. Example: root C:\app\DocumentosTMP\ with token abc gives
            // C:\app\DocumentosTMP\abc\, which is true. Token ..\x normalizes to C:\app\x\, which
            // is false.
            return ruta.Length > raiz.Length && ruta.StartsWith(raiz, StringComparison.OrdinalIgnoreCase);
        }

        #region WebMethod
        /// <summary>
        /// Saves the DTO as sent, with no role check and no date arithmetic. res is always 0, so
        /// only msj tells the caller the outcome.
        /// </summary>
        [WebMethod]
        public static string Guardar(AIRDTO item)
        {
            // With no session, the reply carries msj only and no res field. This holds for every
            // method here, so clients must not count on res being present.
            if (HttpContext.Current.Session[SessionAdmin.SessionName] == null)
                return JsonConvert.SerializeObject(new { msj = "La sesión expiró, intente de nuevo" });
            string message = string.Empty;
            int result = 0;
            AIRS srv = new AIRS();

            try
            {
                srv.Guardar(item);
            }
            catch (AIRException ex)
            {
                // Business-rule failures from the service pass their own message to the client.
                // Any other exception is replaced by a generic text, so its details never reach
                // the client.
                message = ex.Message;
            }
            catch (Exception)
            {
                message = "Ocurrió un error, intente de nuevo";
            }

            return JsonConvert.SerializeObject(new { msj = message, res = result });
        }

        /// <summary>
        /// Same request and reply shape as Guardar, but it routes to the service's
        /// public-consultation save.
        /// </summary>
        [WebMethod]
        public static string GuardarConsultaPublica(AIRDTO item)
        {
            if (HttpContext.Current.Session[SessionAdmin.SessionName] == null)
                return JsonConvert.SerializeObject(new { msj = "La sesión expiró, intente de nuevo" });
            string message = string.Empty;
            int result = 0;
            AIRS srv = new AIRS();

            try
            {
                srv.GuardarConsultaPublica(item);
            }
            catch (AIRException ex)
            {
                message = ex.Message;
            }
            catch (Exception)
            {
                message = "Ocurrió un error, intente de nuevo";
            }

            return JsonConvert.SerializeObject(new { msj = message, res = result });
        }

        /// <summary>
        /// Saves the DOF date. Only the Enlace of the dependency that owns the AIR's anteproyecto
        /// may do this.
        /// </summary>
        [WebMethod]
        public static string GuardarFechaDof(AIRDTO item)
        {
            if (HttpContext.Current.Session[SessionAdmin.SessionName] == null)
                return JsonConvert.SerializeObject(new { msj = "La sesión expiró, intente de nuevo" });
            string message = string.Empty;
            int result = 0;
            AIRS srv = new AIRS();

            // Estas lineas son para validar que la Dependencia que ejecuta la acción tiene permisos de realizar la acción.
            string cve = System.Web.HttpContext.Current.Session[SessionAdmin.SessionName].ToString();
            Usuarios _usuariobl = new Usuarios();
            Dependencias _depbl = new Dependencias();
            // Turns the session login into the user's numeric code, which the dependency lookups
            // take as input.
            Int16 _UsuarioActual = _usuariobl.ObtenerPorUsuario(cve, x => new UsuarioDTO { Codigo = x.Codigo }).Codigo;

            // Dependency where this user is Enlace. The check below treats null as "not an
            // Enlace".
            DependenciaDTO Dependencialogueada = _depbl.dependenciaenlace(_UsuarioActual, x => new DependenciaDTO { Codigo = x.Codigo, DependenciaUMR = x.DependenciaUMR });
            // Reads only the stored anteproyecto of the record being changed. Ownership is
            // therefore judged from saved data, not from fields the client sent.
            AIRDTO air = srv.ObtenerPorAIRID(item.Codigo, x => new AIRDTO { Anteproyecto = x.Anteproyecto });

            // Passes when no stored AIR matches item.Codigo, or when the user's Enlace dependency
            // equals the anteproyecto's dependency. Example: the Enlace of dependency 12 acting on
            // an AIR whose anteproyecto belongs to 15 is refused.
            if (air != null && (Dependencialogueada == null || Dependencialogueada.Codigo != air.Anteproyecto.CodigoDependencia))
                return JsonConvert.SerializeObject(new { msj = "Solo el Enlace de esta Dependencia tiene permiso de realizar esta acción" });

            try
            {
                srv.GuardarFechaDof(item);
            }
            catch (AIRException ex)
            {
                message = ex.Message;
            }
            catch (Exception)
            {
                message = "Ocurrió un error, intente de nuevo";
            }

            return JsonConvert.SerializeObject(new { msj = message, res = result });
        }

        /// <summary>
        /// Moves the AIR to Validado. For stored Ordinario trámites, only a client-declared Titular
        /// step can pass, under extra conditions. Other trámite types skip the role checks.
        /// </summary>
        [WebMethod]
        public static string AIRValidado(AIRDTO item)
        {
            if (HttpContext.Current.Session[SessionAdmin.SessionName] == null)
                return JsonConvert.SerializeObject(new { msj = "La sesión expiró, intente de nuevo" });
            // Estas lineas son para validar que la Dependencia que ejecuta la acción tiene permisos de realizar la acción.
            string cve = System.Web.HttpContext.Current.Session[SessionAdmin.SessionName].ToString();
            short _UsuarioActual = 0;
            Usuarios _usuariobl = new Usuarios();
            Dependencias _depbl = new Dependencias();

            _UsuarioActual = _usuariobl.ObtenerPorUsuario(cve, x => new UsuarioDTO { Codigo = x.Codigo }).Codigo;

            DependenciaDTO Dependencialogueada = _depbl.dependenciaenlace(_UsuarioActual, x => new DependenciaDTO { Codigo = x.Codigo, DependenciaUMR = x.DependenciaUMR });
            // Dependency where the user is Titular. Null here means the user is not a Titular.
            DependenciaDTO DependenciaTitular = _depbl.dependenciatitular(_UsuarioActual, x => new DependenciaDTO { Codigo = x.Codigo, DependenciaUMR = x.DependenciaUMR });
            // El trámite que se revisa es el del AIR guardado, no el que manda el cliente; el usuario actual, el que manda la página, y uno que no es Titular no pasa.
            AIRDTO guardado = new AIRS().ObtenerPorAIRID(item.Codigo, x => new AIRDTO { TipoTramite = x.TipoTramite }) ?? item;

            // When no stored AIR matches item.Codigo, guardado is item itself. In that case the
            // client's TipoTramite decides whether the role checks run.
            if (guardado.TipoTramite == (short)TipoTramite.Ordinario)
            {
                // The step the client declares chooses the rule. Any value other than Titular
                // falls to the default case and is refused.
                short usuarioactual = item.UsuarioActual;
                switch (usuarioactual)
                {
                    case (short)UsuarioActual.Titular:
                        // With the questionnaire flag set, a user who is Titular of some
                        // dependency is refused, and a user who is not a Titular passes.
                        if (item.cuestionario == true)
                        {
                            if (DependenciaTitular != null)
                                return JsonConvert.SerializeObject(new { msj = "Solo el Enlace tiene permiso de realizar esta acción" });
                        }
                        else
                        {
                            // A user with no Titular dependency is looked up with code 0. The UMR
                            // lookup must return a record for the call to continue.
                            int codigotitular = DependenciaTitular != null ? DependenciaTitular.Codigo : 0;
                            DependenciaUMRDTO dependenciaUMR = _depbl.dependenciaumr((short)codigotitular, x => new DependenciaUMRDTO { CodigoDependencia = x.CodigoDependencia });
                            if (dependenciaUMR == null)
                                return JsonConvert.SerializeObject(new { msj = "Solo la UMAR tiene permiso de realizar esta acción" });
                        }
                        break;
                    default:
                        return JsonConvert.SerializeObject(new { msj = "Solo la UMAR tiene permiso de realizar esta acción" });
                }
            }

            string message = string.Empty;
            int result = 0;

            AIRS srv = new AIRS();

            try
            {
                // This recomputation reads the DTO's TipoTramite, cuestionario and UsuarioActual,
                // not the stored values checked above.
                if (item.cuestionario == false && item.TipoTramite == (short)TipoTramite.Ordinario && item.UsuarioActual == (short)UsuarioActual.Titular)
                {
                    TimeSpan dtr; double dif;
                    // aux is the number of days from FechaDictaminar to now. A null date is
                    // replaced by now, which gives 0.
                    dtr = System.DateTime.Now - (item.FechaDictaminar.HasValue ? item.FechaDictaminar.Value : System.DateTime.Now);
                    double aux = dtr.TotalHours / 24;

                    // dif is the number of days from FechaValidacion to FechaDictaminar. With both
                    // dates set, aux plus dif equals the days since validation.
                    dtr = (item.FechaDictaminar.HasValue ? item.FechaDictaminar.Value : System.DateTime.Now)
                    - (item.FechaValidacion.HasValue ? item.FechaValidacion.Value : System.DateTime.Now);
                    dif = dtr.TotalHours / 24;

                    item.DiasCreacionTranscurridos = item.DiasCreacionTranscurridos ?? 0;
                    item.DiasValidacionTranscurridos = item.DiasValidacionTranscurridos ?? 0;
                    // Dictamen days are the days since validation minus creation and validation
                    // days. Example: validated 10 days ago, dictaminar set 4 days ago, creation 2,
                    // validation 3 gives 4 + 6 − 2 − 3 = 5.
                    double? calculado = aux - item.DiasCreacionTranscurridos - item.DiasValidacionTranscurridos + dif;

                    // The cast to short drops the fraction toward zero, so 5.9 days is stored as 5
                    // and −0.4 as 0.
                    item.DiasDictamenTranscurridos = (short)calculado.Value;
                    item.DiasCuestionarioTranscurridos = 0;
                }

                // Estatus is set after the counters. The whole DTO, counters included, goes to the
                // generic save.
                item.Estatus = AIREstatus.Validado;
                srv.Guardar(item);
            }
            catch (AIRException ex)
            {
                message = ex.Message;
            }
            catch (Exception)
            {
                message = "Ocurrió un error, intente de nuevo";
            }

            return JsonConvert.SerializeObject(new { msj = message, res = result });
        }

        /// <summary>
        /// Moves the AIR to EnProcesoDeDictamen. The role gate depends on the stored trámite type
        /// and on the user's Titular dependency.
        /// </summary>
        [WebMethod]
        public static string AIRProcesoDictamen(AIRDTO item)
        {
            if (HttpContext.Current.Session[SessionAdmin.SessionName] == null)
                return JsonConvert.SerializeObject(new { msj = "La sesión expiró, intente de nuevo" });
            string cve = System.Web.HttpContext.Current.Session[SessionAdmin.SessionName].ToString();
            Usuarios _usbl = new Usuarios();
            Dependencias _depbl = new Dependencias();
            Anteproyectos _atpbl = new Anteproyectos();

            Int16 UsuarioLogueado = _usbl.ObtenerPorUsuario(cve, x => new UsuarioDTO { Codigo = x.Codigo }).Codigo;

            DependenciaDTO Dependencialogueada = _depbl.dependenciaenlace(UsuarioLogueado, x => new DependenciaDTO { Codigo = x.Codigo, DependenciaUMR = x.DependenciaUMR });
            // El trámite que se revisa es el del AIR guardado, no el que manda el cliente.
            AIRDTO guardado = new AIRS().ObtenerPorAIRID(item.Codigo, x => new AIRDTO { TipoTramite = x.TipoTramite }) ?? item;

            // An Enlace may only act on stored Ordinario trámites. Users with no Enlace dependency
            // pass this test.
            if (Dependencialogueada != null && guardado.TipoTramite != (int)TipoTramite.Ordinario)
                return JsonConvert.SerializeObject(new { msj = "Solo Titular y UMAR tienen permiso de realizar esta acción" });

            DependenciaDTO DependenciaTitular = _depbl.dependenciatitular(UsuarioLogueado, x => new DependenciaDTO { Codigo = x.Codigo, DependenciaUMR = x.DependenciaUMR });

            // A Titular passes only when that dependency has no UMR entries and owns the
            // anteproyecto. A Titular whose dependency has UMR entries is refused. Users who are
            // not a Titular skip this block.
            if (DependenciaTitular != null)
            {
                if (DependenciaTitular.DependenciaUMR.Count == 0)
                {
                    // Ownership is read through item.CodigoAnteproyecto exactly as the client sent
                    // it.
                    AnteproyectoDTO an = _atpbl.ObtenerPorID(item.CodigoAnteproyecto, x => new AnteproyectoDTO { CodigoDependencia = x.CodigoDependencia });
                    if (DependenciaTitular.Codigo != an.CodigoDependencia)
                        return JsonConvert.SerializeObject(new { msj = "Solo Titular de esta Dependencia tienen permiso de realizar esta acción" });
                }
                else
                {
                    return JsonConvert.SerializeObject(new { msj = "Solo Titular de esta Dependencia tienen permiso de realizar esta acción" });
                }
            }

            string message = string.Empty;
            int result = 0;

            AIRS srv = new AIRS();

            try
            {
                // Ordinario: the whole days since DOF publication go into the questionnaire
                // counter. With no publication date, the counter is 0.
                if (item.TipoTramite == (short)TipoTramite.Ordinario)
                {
                    TimeSpan dtr = (System.DateTime.Now - (item.FechaPublicacionDOF.HasValue ? item.FechaPublicacionDOF.Value : System.DateTime.Now));
                    double dif = dtr.TotalHours / 24;
                    item.DiasCuestionarioTranscurridos = (short)dif;
                }
                else
                {
                    // Other types: FechaDictaminar is set to now if empty, and the creation
                    // counter defaults to 0 so the subtraction below has a value.
                    item.FechaDictaminar = item.FechaDictaminar ?? System.DateTime.Now;
                    item.DiasCreacionTranscurridos = item.DiasCreacionTranscurridos ?? 0;
                    TimeSpan dtr = (System.DateTime.Now - (item.FechaValidacion.HasValue ? item.FechaValidacion.Value : System.DateTime.Now));
                    double dif = dtr.TotalHours / 24;
                    // Validation days are the days since validation minus creation days. Example:
                    // validated 7.5 days ago with 2 creation days gives 5.5, stored as 5. The
                    // dictamen counter restarts at 0.
                    item.DiasValidacionTranscurridos = (short)(dif - item.DiasCreacionTranscurridos).Value;
                    item.DiasDictamenTranscurridos = 0;
                }

                item.Estatus = AIREstatus.EnProcesoDeDictamen;
                srv.Guardar(item);
            }
            catch (AIRException ex)
            {
                message = ex.Message;
            }
            catch (Exception)
            {
                message = "Ocurrió un error, intente de nuevo";
            }

            return JsonConvert.SerializeObject(new { msj = message, res = result });
        }

        /// <summary>
        /// Marks the AIR Rechazado with no role check beyond the session. Before saving, it closes
        /// the counter that is running for the trámite type.
        /// </summary>
        [WebMethod]
        public static string AIRRechazado(AIRDTO item)
        {
            if (HttpContext.Current.Session[SessionAdmin.SessionName] == null)
                return JsonConvert.SerializeObject(new { msj = "La sesión expiró, intente de nuevo" });
            string message = string.Empty;
            int result = 0;
            AIRS srv = new AIRS();

            try
            {
                TimeSpan dtr;
                double dif;
                // Ordinario uses the same formula as AIRValidado. Days since validation minus
                // creation and validation days go into the dictamen counter.
                if (item.TipoTramite == (int)TipoTramite.Ordinario)
                {
                    item.DiasCreacionTranscurridos = item.DiasCreacionTranscurridos ?? 0;
                    item.DiasValidacionTranscurridos = item.DiasValidacionTranscurridos ?? 0;

                    dtr = (System.DateTime.Now - (item.FechaDictaminar.HasValue ? item.FechaDictaminar.Value : System.DateTime.Now));
                    double aux = dtr.TotalHours / 24;

                    dtr = (item.FechaDictaminar.HasValue ? item.FechaDictaminar.Value : System.DateTime.Now)
                    - (item.FechaValidacion.HasValue ? item.FechaValidacion.Value : System.DateTime.Now);
                    dif = dtr.TotalHours / 24;

                    double? calculado = aux - item.DiasCreacionTranscurridos - item.DiasValidacionTranscurridos + dif;

                    // Both counters were set to 0 when null, so calculado has a value here and the
                    // cast drops its fraction.
                    item.DiasDictamenTranscurridos = (short)calculado;
                }
                else
                {
                    item.DiasCreacionTranscurridos = item.DiasCreacionTranscurridos ?? 0;

                    dtr = (System.DateTime.Now - (item.FechaValidacion.HasValue ? item.FechaValidacion.Value : System.DateTime.Now));
                    double d = dtr.TotalHours / 24;

                    // Other types: days since validation minus creation days become the validation
                    // counter. Example: 9.2 − 3 = 6.2, stored as 6.
                    double? calculado = d - item.DiasCreacionTranscurridos;
                    item.DiasValidacionTranscurridos = (short)calculado.Value;
                }
                item.Estatus = AIREstatus.Rechazado;

                srv.Guardar(item);
            }
            catch (AIRException ex)
            {
                message = ex.Message;
            }
            catch (Exception)
            {
                message = "Ocurrió un error, intente de nuevo";
            }

            return JsonConvert.SerializeObject(new { msj = message, res = result });
        }

        /// <summary>
        /// Moves the AIR to CalculoDeFechas. It checks the step the client declares against the
        /// user's roles, then sets up or advances the creation and validation counters.
        /// </summary>
        [WebMethod]
        public static string AIRValidacion(AIRDTO item)
        {
            if (HttpContext.Current.Session[SessionAdmin.SessionName] == null)
                return JsonConvert.SerializeObject(new { msj = "La sesión expiró, intente de nuevo" });
            // Estas lineas son para validar que la Dependencia que ejecuta la acción tiene permisos de realizar la acción.
            string cve = System.Web.HttpContext.Current.Session[SessionAdmin.SessionName].ToString();
            short _UsuarioActual = 0;
            Usuarios _usbl = new Usuarios();
            Dependencias _depbl = new Dependencias();
            Anteproyectos _atpbl = new Anteproyectos();

            _UsuarioActual = _usbl.ObtenerPorUsuario(cve, x => new UsuarioDTO { Codigo = x.Codigo }).Codigo;

            DependenciaDTO Dependencialogueada = _depbl.dependenciaenlace(_UsuarioActual, x => new DependenciaDTO { Codigo = x.Codigo, DependenciaUMR = x.DependenciaUMR });
            DependenciaDTO DependenciaTitular = _depbl.dependenciatitular(_UsuarioActual, x => new DependenciaDTO { Codigo = x.Codigo, DependenciaUMR = x.DependenciaUMR });
            // El trámite que se revisa es el del AIR guardado, no el que manda el cliente; el usuario actual, el que manda la página, y uno que no es de UsuarioActual no pasa.
            AIRDTO guardado = new AIRS().ObtenerPorAIRID(item.Codigo, x => new AIRDTO { TipoTramite = x.TipoTramite }) ?? item;

            if (guardado.TipoTramite == (int)TipoTramite.Ordinario)
            {
                short usuarioactual = item.UsuarioActual;
                // Rules for stored Ordinario trámites. Dependencia needs a Titular whose
                // dependency has no UMR entries and owns the anteproyecto. Enlace needs an Enlace
                // dependency. Titular needs a UMR record for the user's Titular dependency. Any
                // other step is refused.
                switch (usuarioactual)
                {
                    case (short)UsuarioActual.Dependencia:
                        if (DependenciaTitular == null)
                            return JsonConvert.SerializeObject(new { msj = "Solo Titular y UMAR tienen permiso de realizar esta acción" });

                        if (DependenciaTitular != null)
                        {
                            if (DependenciaTitular.DependenciaUMR.Count == 0)
                            {
                                AnteproyectoDTO an = _atpbl.ObtenerPorID(item.CodigoAnteproyecto, x => new AnteproyectoDTO { CodigoDependencia = x.CodigoDependencia });
                                if (DependenciaTitular.Codigo != an.CodigoDependencia)
                                    return JsonConvert.SerializeObject(new { msj = "Solo Titular de esta Dependencia y UMAR tienen permiso de realizar esta acción" });
                            }
                            else
                            {
                                return JsonConvert.SerializeObject(new { msj = "Solo Titular de esta Dependencia tienen permiso de realizar esta acción" });
                            }
                        }
                        break;

                    case (short)UsuarioActual.Enlace:
                        if (Dependencialogueada == null)
                            return JsonConvert.SerializeObject(new { msj = "Solo el Enlace tiene permiso de realizar esta acción" });
                        break;

                    case (short)UsuarioActual.Titular:
                        int codigotitular = DependenciaTitular != null ? DependenciaTitular.Codigo : 0;
                        // A user with no Titular dependency is looked up with code 0. A null
                        // result refuses the call.
                        DependenciaUMRDTO dependenciaUMR = _depbl.dependenciaumr((short)codigotitular, x => new DependenciaUMRDTO { CodigoDependencia = x.CodigoDependencia });
                        if (dependenciaUMR == null)
                            return JsonConvert.SerializeObject(new { msj = "Solo el UMAR tiene permiso de realizar esta acción" });
                        break;

                    default:
                        return JsonConvert.SerializeObject(new { msj = "Solo el Enlace tiene permiso de realizar esta acción" });
                }
            }

            string message = string.Empty;
            int result = 0;
            AIRS srv = new AIRS();

            // Null counters become 0 first, so the subtractions below give numbers instead of
            // null.
            item.DiasCreacionTranscurridos = item.DiasCreacionTranscurridos ?? 0;
            item.DiasValidacionTranscurridos = item.DiasValidacionTranscurridos ?? 0;
            item.DiasDictamenTranscurridos = item.DiasDictamenTranscurridos ?? 0;
            try
            {
                if (item.TipoTramite != (int)TipoTramite.Ordinario)
                {
                    // A missing FechaCreacion marks the first pass. Creation and validation dates
                    // are set to now and every counter restarts at 0.
                    if (item.FechaCreacion == null)
                    {
                        item.FechaCreacion = System.DateTime.Now;
                        item.FechaValidacion = System.DateTime.Now;
                        item.DiasCreacionTranscurridos = 0;
                        item.DiasValidacionTranscurridos = 0;
                        item.DiasDictamenTranscurridos = 0;
                    }
                    else
                    {
                        // Later passes: creation days are the days since FechaCreacion minus
                        // validation days. Example: 8.7 − 3 = 5.7, stored as 5.
                        TimeSpan d = (System.DateTime.Now - (item.FechaCreacion.HasValue ? item.FechaCreacion.Value : System.DateTime.Now));
                        double i = d.TotalHours / 24;

                        double? inicial = i - item.DiasValidacionTranscurridos;
                        item.DiasCreacionTranscurridos = (short)inicial;
                    }
                }
                else
                {
                    // Ordinario trámites also use a missing FechaCreacion as the first pass and
                    // reset in the same way.
                    if (item.FechaCreacion == null)
                    {
                        item.FechaCreacion = System.DateTime.Now;
                        item.FechaValidacion = System.DateTime.Now;
                        item.DiasCreacionTranscurridos = 0;
                        item.DiasValidacionTranscurridos = 0;
                        item.DiasDictamenTranscurridos = 0;
                    }
                    else
                    {
                        TimeSpan aux; double? inicial; double? inicial2; double? inicial3;

                        // Enlace step: creation days are the days since creation minus validation
                        // and dictamen days. Example: created 12.3 days ago with 4 and 3 gives
                        // 5.3, stored as 5.
                        if (item.UsuarioActual == (short)UsuarioActual.Enlace)
                        {
                            aux = System.DateTime.Now - (item.FechaCreacion.HasValue ? item.FechaCreacion.Value : System.DateTime.Now);
                            double dif1 = aux.TotalHours / 24;

                            inicial2 = dif1 - item.DiasValidacionTranscurridos;
                            inicial = inicial2 - item.DiasDictamenTranscurridos;

                            item.DiasCreacionTranscurridos = (short)inicial;
                        }
                        else if (item.UsuarioActual == (short)UsuarioActual.Dependencia)
                        {
                            // Dependencia step: sets FechaDictaminar to now if it is empty.
                            // Validation days are then the days since FechaValidacion minus
                            // creation and dictamen days. Any other step leaves the counters at
                            // their values from above.
                            item.FechaDictaminar = item.FechaDictaminar ?? System.DateTime.Now;

                            aux = System.DateTime.Now - (item.FechaValidacion.HasValue ? item.FechaValidacion.Value : System.DateTime.Now);
                            double dif1 = aux.TotalHours / 24;

                            inicial2 = dif1 - item.DiasCreacionTranscurridos;
                            inicial3 = inicial2 - item.DiasDictamenTranscurridos;

                            item.DiasValidacionTranscurridos = (short)inicial3;
                        }
                    }
                }

                // Estatus is set after the counters for both trámite types, so the saved DTO has
                // the new counters and status together.
                item.Estatus = AIREstatus.CalculoDeFechas;
                srv.Guardar(item);
            }
            catch (AIRException ex)
            {
                message = ex.Message;
            }
            catch (Exception)
            {
                message = "Ocurrió un error, intente de nuevo";
            }

            return JsonConvert.SerializeObject(new { msj = message, res = result });
        }

        /// <summary>
        /// Sets CuestionarioEnProceso and saves. Dates and counters are kept as the client sent
        /// them.
        /// </summary>
        [WebMethod]
        public static string AIRProceso(AIRDTO item)
        {
            if (HttpContext.Current.Session[SessionAdmin.SessionName] == null)
                return JsonConvert.SerializeObject(new { msj = "La sesión expiró, intente de nuevo" });
            string message = string.Empty;
            int result = 0;
            AIRS srv = new AIRS();

            try
            {
                item.Estatus = AIREstatus.CuestionarioEnProceso;
                srv.Guardar(item);
            }
            catch (AIRException ex)
            {
                message = ex.Message;
            }
            catch (Exception)
            {
                message = "Ocurrió un error, intente de nuevo";
            }

            return JsonConvert.SerializeObject(new { msj = message, res = result });
        }

        /// <summary>
        /// Sets AvisoIntencionRealizado after closing the counter that is running, using the same
        /// split as AIRRechazado.
        /// </summary>
        [WebMethod]
        public static string AIRInformacion(AIRDTO item)
        {
            if (HttpContext.Current.Session[SessionAdmin.SessionName] == null)
                return JsonConvert.SerializeObject(new { msj = "La sesión expiró, intente de nuevo" });
            string message = string.Empty;
            int result = 0;
            AIRS srv = new AIRS();
            item.DiasCreacionTranscurridos = item.DiasCreacionTranscurridos ?? 0;
            item.DiasValidacionTranscurridos = item.DiasValidacionTranscurridos ?? 0;
            item.DiasDictamenTranscurridos = item.DiasDictamenTranscurridos ?? 0;
            try
            {
                if (item.TipoTramite == (int)TipoTramite.Ordinario)
                {
                    TimeSpan dtr = (System.DateTime.Now - (item.FechaDictaminar.HasValue ? item.FechaDictaminar.Value : System.DateTime.Now));
                    double d = dtr.TotalHours / 24;

                    dtr = (item.FechaDictaminar.HasValue ? item.FechaDictaminar.Value : System.DateTime.Now)
                    - (item.FechaValidacion.HasValue ? item.FechaValidacion.Value : System.DateTime.Now);
                    double dif = dtr.TotalHours / 24;

                    // Same result as the AIRValidado formula, reached in two steps: first the days
                    // from dictaminar to now minus both counters, then adding dif.
                    double? inicial = d - item.DiasCreacionTranscurridos - item.DiasValidacionTranscurridos;
                    double? inicial2 = inicial + dif;

                    item.DiasDictamenTranscurridos = (short)inicial2;
                }
                else
                {
                    // FechaValidacion.Value throws InvalidOperationException when the date is
                    // null. The general catch turns that into the generic message, and nothing is
                    // saved.
                    double dias = (System.DateTime.Now - (item.FechaValidacion.Value)).TotalHours / 24;
                    double? inicial = dias - item.DiasCreacionTranscurridos;

                    item.DiasValidacionTranscurridos = (short)inicial;
                }

                item.Estatus = AIREstatus.AvisoIntencionRealizado;

                srv.Guardar(item);
            }
            catch (AIRException ex)
            {
                message = ex.Message;
            }
            catch (Exception)
            {
                message = "Ocurrió un error, intente de nuevo";
            }

            return JsonConvert.SerializeObject(new { msj = message, res = result });
        }

        /// <summary>
        /// Sets Concluido and saves the DTO as sent.
        /// </summary>
        [WebMethod]
        public static string AIRConcluido(AIRDTO item)
        {
            if (HttpContext.Current.Session[SessionAdmin.SessionName] == null)
                return JsonConvert.SerializeObject(new { msj = "La sesión expiró, intente de nuevo" });
            string message = string.Empty;
            int result = 0;
            AIRS srv = new AIRS();

            try
            {
                item.Estatus = AIREstatus.Concluido;
                srv.Guardar(item);
            }
            catch (AIRException ex)
            {
                message = ex.Message;
            }
            catch (Exception)
            {
                message = "Ocurrió un error, intente de nuevo";
            }

            return JsonConvert.SerializeObject(new { msj = message, res = result });
        }

        /// <summary>
        /// Saves a comment through ComentariosAIR. Its reply carries msj only, with no res field.
        /// </summary>
        [WebMethod]
        public static string GuardarComentario(ComentarioAIRDTO item)
        {
            if (HttpContext.Current.Session[SessionAdmin.SessionName] == null)
                return JsonConvert.SerializeObject(new { msj = "La sesión expiró, intente de nuevo" });
            string message = string.Empty;
            ComentariosAIR srv = new ComentariosAIR();

            try
            {
                srv.Guardar(item);
            }
            catch (AIRException ex)
            {
                message = ex.Message;
            }
            catch (Exception)
            {
                message = "Ocurrió un error, intente de nuevo";
            }

            return JsonConvert.SerializeObject(new { msj = message });
        }

        /// <summary>
        /// Attaches the partial dictamen file uploaded under the token's folder, then saves through
        /// the service's own method for it.
        /// </summary>
        [WebMethod]
        public static string GuardarDictamenParcial(AIRDTO item, string token, List<string>[] listFilesDP)
        {
            HttpContext context = HttpContext.Current;
            //Si no existe Llave de sesion, se informa que la sesión expiró
            if (context.Session[SessionAdmin.SessionName] == null)
                return JsonConvert.SerializeObject(new { msj = "La sesión expiró, intente de nuevo" });

            string result = string.Empty;

            //Directorio temporal de trabajo
            string dirBase = System.Web.HttpContext.Current.Server.MapPath("~/DocumentosTMP/" + token);

            // An empty token skips all file handling. The DTO is then saved with whatever file
            // fields it already carries.
            if (token.Length > 0)
            {
                // Each entry's first string is taken as a file name. When there are several
                // entries, the last one sets the name.
                foreach (List<string> file in listFilesDP)
                {
                    item.ArchivoNombreDictamenParcial = file[0];
                }

                // The folder check runs before any disk access, so a token that resolves outside
                // DocumentosTMP, or to the root itself, reads no file.
                if (DentroDeDirectorioTemporal(dirBase) && Directory.Exists(dirBase))
                {
                    foreach (string rutaArchivo in Directory.GetFiles(dirBase))
                    {
                        // The name must match exactly, with case. When no file matches, the byte
                        // field keeps the value the client sent.
                        if (Path.GetFileName(rutaArchivo) == item.ArchivoNombreDictamenParcial)
                            item.ArchivoDictamenParcial = File.ReadAllBytes(rutaArchivo);
                    }
                }
            }

            AIRS srv = new AIRS();
            try
            {
                srv.GuardarDictamenParcial(item);
            }
            catch (AIRException ex)
            {
                result = ex.Message;
            }
            catch (Exception)
            {
                result = "Ocurrió un error, intente de nuevo";
            }

            return JsonConvert.SerializeObject(new { msj = result });
        }

        /// <summary>
        /// Same flow as GuardarDictamenParcial, but for the final dictamen's name and bytes and its
        /// own service save.
        /// </summary>
        [WebMethod]
        public static string GuardarDictamenFinal(AIRDTO item, string token, List<string>[] listFilesDF)
        {
            HttpContext context = HttpContext.Current;
            //Si no existe Llave de sesion, se informa que la sesión expiró
            if (context.Session[SessionAdmin.SessionName] == null)
                return JsonConvert.SerializeObject(new { msj = "La sesión expiró, intente de nuevo" });

            string result = string.Empty;

            //Directorio temporal de trabajo
            string dirBase = System.Web.HttpContext.Current.Server.MapPath("~/DocumentosTMP/" + token);

            if (token.Length > 0)
            {
                foreach (List<string> file in listFilesDF)
                {
                    item.ArchivoNombreDictamenFinal = file[0];
                }

                // Only a folder inside DocumentosTMP that exists on disk is listed for the
                // matching file.
                if (DentroDeDirectorioTemporal(dirBase) && Directory.Exists(dirBase))
                {
                    foreach (string rutaArchivo in Directory.GetFiles(dirBase))
                    {
                        if (Path.GetFileName(rutaArchivo) == item.ArchivoNombreDictamenFinal)
                            item.ArchivoDictamenFinal = File.ReadAllBytes(rutaArchivo);
                    }
                }
            }

            AIRS srv = new AIRS();
            try
            {
                srv.GuardarDictamenFinal(item);
            }
            catch (AIRException ex)
            {
                result = ex.Message;
            }
            catch (Exception)
            {
                result = "Ocurrió un error, intente de nuevo";
            }

            return JsonConvert.SerializeObject(new { msj = result });
        }

        /// <summary>
        /// Same flow as GuardarDictamenParcial, but for the publicity certificate's name and bytes.
        /// </summary>
        [WebMethod]
        public static string GuardarConstanciaPublicidad(AIRDTO item, string token, List<string>[] listFilesCP)
        {
            HttpContext context = HttpContext.Current;
            //Si no existe Llave de sesion, se informa que la sesión expiró
            if (context.Session[SessionAdmin.SessionName] == null)
                return JsonConvert.SerializeObject(new { msj = "La sesión expiró, intente de nuevo" });

            string result = string.Empty;

            //Directorio temporal de trabajo
            string dirBase = System.Web.HttpContext.Current.Server.MapPath("~/DocumentosTMP/" + token);

            if (token.Length > 0)
            {
                foreach (List<string> file in listFilesCP)
                {
                    item.ArchivoNombreConstanciaPublicidad = file[0];
                }

                // The same folder check applies here, and a match by exact name loads the
                // certificate bytes.
                if (DentroDeDirectorioTemporal(dirBase) && Directory.Exists(dirBase))
                {
                    foreach (string rutaArchivo in Directory.GetFiles(dirBase))
                    {
                        if (Path.GetFileName(rutaArchivo) == item.ArchivoNombreConstanciaPublicidad)
                            item.ArchivoConstanciaPublicidad = File.ReadAllBytes(rutaArchivo);
                    }
                }
            }

            AIRS srv = new AIRS();
            try
            {
                srv.GuardarConstanciaPublicidad(item);
            }
            catch (AIRException ex)
            {
                result = ex.Message;
            }
            catch (Exception)
            {
                result = "Ocurrió un error, intente de nuevo";
            }

            return JsonConvert.SerializeObject(new { msj = result });
        }
        #endregion
    }
}
