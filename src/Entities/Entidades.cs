/*
 * Row types that the BL layer reads and writes through Datos. Most are keyed by a Codigo column
 * and linked by Codigo-prefixed properties of the same width as the parent's key. Object and
 * collection properties such as Usuario.UsuarioPermiso, UsuarioPermiso.Menu and AIR.Anteproyecto
 * hold related rows filled in by code, as Usuarios.Cargar and Usuarios.Permisos do for users.
 * Uploaded files live in separate Archivo rows with raw bytes, each pointing back to its parent's
 * code. Questionnaire answers and periodic updates hold the user as text in a Usuario string.
 */
using System;
using System.Collections.Generic;
using Entities.Enums;

namespace Entities
{
    // Cada entidad es una tabla de la base con su nombre en minúsculas; cada propiedad simple, una columna.

    public class Usuario
    {
        /// <summary>
        /// A short key, so codes top out at 32767; UsuarioPermiso.CodigoUsuario and the nullable
        /// user codes in Dependencia have the same width.
        /// </summary>
        public short Codigo { get; set; }
        public string Nombre { get; set; }
        public string ApellidoPaterno { get; set; }
        public string ApellidoMaterno { get; set; }
        public string Login { get; set; }
        /// <summary>
        /// Usuarios.Save stores here the 64-character lowercase SHA-256 hex from Cifrar rather than
        /// the typed password.
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// Not a column; it starts empty and Usuarios.Cargar replaces it with the user's
        /// permissions, each carrying its Menu.
        /// </summary>
        public ICollection<UsuarioPermiso> UsuarioPermiso { get; set; } = new List<UsuarioPermiso>();
    }

    public class UsuarioPermiso
    {
        /// <summary>
        /// Has no Codigo; a permission is one user-and-menu pair, and Usuarios.SavePermisos
        /// replaces all of a user's pairs at once.
        /// </summary>
        public short CodigoUsuario { get; set; }
        public short CodigoMenu { get; set; }
        public bool Escritura { get; set; }
        public bool Lectura { get; set; }
        /// <summary>
        /// Not a column; Usuarios.Permisos fills it by looking up CodigoMenu among all menu rows.
        /// </summary>
        public Menu Menu { get; set; }
    }

    public class Menu
    {
        public short Codigo { get; set; }
        public string Descripcion { get; set; }
        public short? Padre { get; set; }
        /// <summary>
        /// Sort key for ObtenerMenuPadre and Menus.Filter.
        /// </summary>
        public short Orden { get; set; }
        /// <summary>
        /// Nullable, unlike MenuPorUsuarioDTO.AplicaSoloLectura, so a null column is kept as null
        /// here.
        /// </summary>
        public bool? AplicaSoloLectura { get; set; }
        /// <summary>
        /// ObtenerPermiso matches page access against rows with a Url, and ObtenerMenuPadre returns
        /// the rows whose Url is null.
        /// </summary>
        public string Url { get; set; }
    }

    public class Secretaria
    {
        public byte Codigo { get; set; }
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
    }

    public class Cargo
    {
        public byte Codigo { get; set; }
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
    }

    public class Dependencia
    {
        public short Codigo { get; set; }
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
        /// <summary>
        /// A byte to match Secretaria.Codigo.
        /// </summary>
        public byte CodigoSecretaria { get; set; }
        public short? CodigoUsuarioTitular { get; set; }
        public short? CodigoUsuarioEnlace { get; set; }
        /// <summary>
        /// Holds a related Secretaria row; nothing in this class keeps it in step with
        /// CodigoSecretaria.
        /// </summary>
        public Secretaria Secretaria { get; set; }
        /// <summary>
        /// Starts as an empty list, unlike DependenciaDTO.DependenciaUMR, which starts null.
        /// </summary>
        public ICollection<DependenciaUMR> DependenciaUMR { get; set; } = new List<DependenciaUMR>();
    }

    public class DependenciaUMR
    {
        public short Codigo { get; set; }
        public short CodigoDependencia { get; set; }
    }

    public class Municipio
    {
        public short Codigo { get; set; }
        public string Nombre { get; set; }
        /// <summary>
        /// MunicipioDTO has no counterpart for this code.
        /// </summary>
        public byte CodigoEstado { get; set; }
    }

    public class Anteproyecto
    {
        /// <summary>
        /// A short key; every CodigoAnteproyecto in this file is also a short.
        /// </summary>
        public short Codigo { get; set; }
        public string Titulo { get; set; }
        public short CodigoDependencia { get; set; }
        public short Estatus { get; set; }
    }

    public class ArchivoAnteproyecto
    {
        public int Codigo { get; set; }
        public short CodigoAnteproyecto { get; set; }
        public string ArchivoNombre { get; set; }
        /// <summary>
        /// The whole file content as bytes, stored in the row itself.
        /// </summary>
        public byte[] Archivo { get; set; }
    }

    public class AnteproyectoComentario
    {
        /// <summary>
        /// Carries no Codigo of its own, unlike ComentarioAIR.
        /// </summary>
        public short CodigoAnteproyecto { get; set; }
        public short Consecutivo { get; set; }
        public string Remitente { get; set; }
        public string Comentarios { get; set; }
        public string NombreArchivo { get; set; }
        public byte[] Archivo { get; set; }
        public bool Estatus { get; set; }
        /// <summary>
        /// A byte-backed enum whose members are 1 and 2, so 0 names neither.
        /// </summary>
        public TipoComentarioEnum Tipo { get; set; }
    }

    public class AIR
    {
        public int Codigo { get; set; }
        public short CodigoAnteproyecto { get; set; }
        public short TipoTramite { get; set; }
        public short UsuarioActual { get; set; }
        public bool cuestionario { get; set; }
        /// <summary>
        /// A new AIR holds 0 here, which no AIREstatus member names.
        /// </summary>
        public AIREstatus Estatus { get; set; }
        public DateTime? FechaCreacion { get; set; }
        public DateTime? FechaValidacion { get; set; }
        public DateTime? FechaDictaminar { get; set; }
        public DateTime? FechaPublicacionDOF { get; set; }
        public DateTime? FechaConsultaPublica { get; set; }
        public short? DiasCreacionTranscurridos { get; set; }
        public short? DiasValidacionTranscurridos { get; set; }
        public short? DiasDictamenTranscurridos { get; set; }
        public short? DiasCuestionarioTranscurridos { get; set; }
        public string ArchivoNombreDictamenParcial { get; set; }
        public byte[] ArchivoDictamenParcial { get; set; }
        public string ArchivoNombreDictamenFinal { get; set; }
        public byte[] ArchivoDictamenFinal { get; set; }
        public string ArchivoNombreConstanciaPublicidad { get; set; }
        public byte[] ArchivoConstanciaPublicidad { get; set; }
        /// <summary>
        /// Related Anteproyecto row, separate from CodigoAnteproyecto and not kept in step with it
        /// by this class.
        /// </summary>
        public Anteproyecto Anteproyecto { get; set; }
    }

    public class ComentarioAIR
    {
        public int Codigo { get; set; }
        public int CodigoAIR { get; set; }
        public string Comentario { get; set; }
        public DateTime fechaComentario { get; set; }
        public AIR AIR { get; set; }
    }

    public class Exencion
    {
        public short Codigo { get; set; }
        public string pregunta1 { get; set; }
        public string pregunta2 { get; set; }
        public bool publicacion { get; set; }
        public bool autorizado { get; set; }
    }

    public class ArchivoExencion
    {
        public int Codigo { get; set; }
        public short CodigoExencion { get; set; }
        public string ArchivoNombre { get; set; }
        public byte[] Archivo { get; set; }
    }

    public class Emergencia
    {
        public short Codigo { get; set; }
        public string pregunta1 { get; set; }
        public string pregunta2 { get; set; }
        public byte Sector { get; set; }
    }

    public class RespuestaEmergencia
    {
        public int Codigo { get; set; }
        public short CodigoAnteproyecto { get; set; }
        /// <summary>
        /// The user is stored as a string, not as a short Usuario.Codigo; RespuestaEmergenciaDTO
        /// has no such field.
        /// </summary>
        public string Usuario { get; set; }
        public string pregunta1 { get; set; }
        public string pregunta2 { get; set; }
        public string pregunta3 { get; set; }
        public string pregunta4 { get; set; }
        public string pregunta5 { get; set; }
        public string pregunta6 { get; set; }
        public string pregunta7 { get; set; }
        public string pregunta8 { get; set; }
        public string pregunta9 { get; set; }
        public string pregunta10 { get; set; }
        public string pregunta11 { get; set; }
        public string pregunta12 { get; set; }
        public string pregunta13 { get; set; }
        public string pregunta24 { get; set; }
        public string pregunta25 { get; set; }
        public string pregunta26 { get; set; }
        public string pregunta27 { get; set; }
    }

    public class ArchivoEmergencia
    {
        public int Codigo { get; set; }
        public int CodigoRespuestaEmergencia { get; set; }
        public string ArchivoNombre { get; set; }
        public byte[] Archivo { get; set; }
    }

    public class RespuestaAltoImpacto
    {
        public int Codigo { get; set; }
        public short CodigoAnteproyecto { get; set; }
        public string Usuario { get; set; }
    }

    public class ArchivoAltoImpacto
    {
        public int Codigo { get; set; }
        public int CodigoRespuestaAltoImpacto { get; set; }
        public string ArchivoNombre { get; set; }
        public byte[] Archivo { get; set; }
    }

    public class RespuestaImpactoMedio
    {
        public int Codigo { get; set; }
        public short CodigoAnteproyecto { get; set; }
        public string Usuario { get; set; }
    }

    public class ArchivoImpactoMedio
    {
        public int Codigo { get; set; }
        public int CodigoRespuestaImpactoMedio { get; set; }
        public string ArchivoNombre { get; set; }
        public byte[] Archivo { get; set; }
    }

    public class AccionRegulacionPropuesta
    {
        public int Codigo { get; set; }
        public string Accion { get; set; }
        public string NombredelTramite { get; set; }
        public int? CodigoCuestionarioAltoimpacto { get; set; }
        public int? CodigoCuestionarioModeradoImpacto { get; set; }
        public int? CodigoCuestionarioEmergencia { get; set; }
        public string Tipo { get; set; }
        public string Vigencia { get; set; }
        public string MedioDePresentacion { get; set; }
        public string Requisitos { get; set; }
        public string Poblacion { get; set; }
        public string Ficta { get; set; }
        public string Plazo { get; set; }
        public string Homoclave { get; set; }
        public string Justificacion { get; set; }
    }

    public class CalculadoraImpacto
    {
        public int Codigo { get; set; }
        public short CodigoAnteproyecto { get; set; }
        public byte TipoRegulacion { get; set; }
        public byte TipoOrdenamiento { get; set; }
        public byte TipoAIR { get; set; }
        public byte TipoAccion { get; set; }
    }

    public class ActualizacionPeriodica
    {
        public int Codigo { get; set; }
        public short CodigoAnteproyecto { get; set; }
        /// <summary>
        /// A nullable int of the same width as AIR.Codigo, so an update may carry no AIR.
        /// </summary>
        public int? CodigoAIR { get; set; }
        public string Descripcion { get; set; }
        public short Estatus { get; set; }
        public string Usuario { get; set; }
        /// <summary>
        /// Non-nullable, so a row built without setting it holds DateTime.MinValue; the DTO has no
        /// Fecha to copy from.
        /// </summary>
        public DateTime Fecha { get; set; }
    }

    public class ArchivoActualizacion
    {
        public int Codigo { get; set; }
        public int CodigoActualizacionPeriodica { get; set; }
        public string ArchivoNombre { get; set; }
        public byte[] Archivo { get; set; }
    }
}
