/*
 * Plain property bags that carry data between pages and the BL layer, each mirroring an entity in
 * Entities with largely the same property names. Several omit entity columns such as file keys,
 * Usuario or Fecha. Several add a list of file DTOs holding a name and raw bytes, so one object
 * carries a record together with its uploads. Every list property except
 * DependenciaDTO.DependenciaUMR starts as an empty list. Some hold entity types directly, such as
 * Secretaria, AIR and Anteproyecto, rather than other DTOs.
 */
using System;
using System.Collections.Generic;
using Entities.Enums;

namespace Entities.DTO
{
    public class SecretariaDTO
    {
        /// <summary>
        /// A byte key like Secretaria.Codigo and DependenciaDTO.CodigoSecretaria, so codes stop at
        /// 255.
        /// </summary>
        public byte Codigo { get; set; }
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
    }

    public class CargoDTO
    {
        public byte Codigo { get; set; }
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
    }

    public class DependenciaDTO
    {
        public short Codigo { get; set; }
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
        public byte CodigoSecretaria { get; set; }
        /// <summary>
        /// Both user codes are nullable, so a dependency can carry no titular or enlace user.
        /// </summary>
        public short? CodigoUsuarioTitular { get; set; }
        public short? CodigoUsuarioEnlace { get; set; }
        /// <summary>
        /// Holds the Secretaria entity itself rather than a SecretariaDTO.
        /// </summary>
        public Secretaria Secretaria { get; set; }
        /// <summary>
        /// Unlike the other list properties here, this one has no initialiser and starts null.
        /// </summary>
        public ICollection<DependenciaUMR> DependenciaUMR { get; set; }
    }

    public class DependenciaUMRDTO
    {
        public short Codigo { get; set; }
        public short CodigoDependencia { get; set; }
    }

    public class MunicipioDTO
    {
        public short Codigo { get; set; }
        public string Nombre { get; set; }
    }

    public class UsuarioDTO
    {
        /// <summary>
        /// Usuarios.Save treats 0 as a new user to insert and any other value as an edit of the
        /// user with that code.
        /// </summary>
        public short Codigo { get; set; }
        public string Nombre { get; set; }
        public string ApellidoPaterno { get; set; }
        public string ApellidoMaterno { get; set; }
        public string Login { get; set; }
        /// <summary>
        /// Plain text as typed, which Save hashes. It is required for a new user. On an edit, null
        /// or empty makes Save pass only the name and login columns to the update.
        /// </summary>
        public string Password { get; set; }
        public IEnumerable<UsuarioPermisoDTO> PermisosDTO { get; set; } = new List<UsuarioPermisoDTO>();
    }

    public class UsuarioPermisoDTO
    {
        public short CodigoMenu { get; set; }
        public bool Escritura { get; set; }
        public bool Lectura { get; set; }
    }

    public class MenuPorUsuarioDTO
    {
        public short Codigo { get; set; }
        public string Descripcion { get; set; }
        public short? Padre { get; set; }
        public short Orden { get; set; }
        /// <summary>
        /// Non-nullable here while Menu.AplicaSoloLectura is bool?, so filling it from a Menu needs
        /// a value for null.
        /// </summary>
        public bool AplicaSoloLectura { get; set; }
        public bool Escritura { get; set; }
        public bool Lectura { get; set; }
        public string Url { get; set; }
    }

    public class AnteproyectoDTO
    {
        public short Codigo { get; set; }
        public string Titulo { get; set; }
        public short CodigoDependencia { get; set; }
        public short Estatus { get; set; }
        public List<ArchivoAnteproyectoDTO> Archivos { get; set; } = new List<ArchivoAnteproyectoDTO>();
    }

    /// <summary>
    /// Has no Codigo or CodigoAnteproyecto, unlike ArchivoAnteproyecto; the AnteproyectoDTO whose
    /// Archivos list holds it gives the owner.
    /// </summary>
    public class ArchivoAnteproyectoDTO
    {
        public string ArchivoNombre { get; set; }
        public byte[] Archivo { get; set; }
    }

    public class AnteproyectoComentarioDTO
    {
        public short CodigoAnteproyecto { get; set; }
        public short Consecutivo { get; set; }
        public string Remitente { get; set; }
        public string Comentarios { get; set; }
        public string NombreArchivo { get; set; }
        public byte[] Archivo { get; set; }
        public bool Estatus { get; set; }
        public TipoComentarioEnum Tipo { get; set; }
        /// <summary>
        /// URL and NombreAnteproyecto have no counterpart property in the AnteproyectoComentario
        /// entity.
        /// </summary>
        public string URL { get; set; }
        public string NombreAnteproyecto { get; set; }
    }

    public class ComentarioAIRDTO
    {
        public int Codigo { get; set; }
        public int CodigoAIR { get; set; }
        public string Comentario { get; set; }
        public DateTime fechaComentario { get; set; }
        /// <summary>
        /// Carries the whole AIR entity, not an AIRDTO.
        /// </summary>
        public AIR AIR { get; set; }
    }

    public class AIRDTO
    {
        public int Codigo { get; set; }
        public short CodigoAnteproyecto { get; set; }
        public short TipoTramite { get; set; }
        public short UsuarioActual { get; set; }
        public bool cuestionario { get; set; }
        /// <summary>
        /// AIREstatus numbers its members from 1, so a newly built AIRDTO holds 0, which names no
        /// status.
        /// </summary>
        public AIREstatus Estatus { get; set; }
        public DateTime? FechaCreacion { get; set; }
        public DateTime? FechaValidacion { get; set; }
        public DateTime? FechaDictaminar { get; set; }
        public DateTime? FechaPublicacionDOF { get; set; }
        public DateTime? FechaConsultaPublica { get; set; }
        /// <summary>
        /// Nullable day counts, so an unset count stays distinct from 0.
        /// </summary>
        public short? DiasCreacionTranscurridos { get; set; }
        public short? DiasValidacionTranscurridos { get; set; }
        public short? DiasDictamenTranscurridos { get; set; }
        public short? DiasCuestionarioTranscurridos { get; set; }
        public string ArchivoNombreDictamenParcial { get; set; }
        /// <summary>
        /// Each document is a name plus its raw bytes held in memory with the DTO.
        /// </summary>
        public byte[] ArchivoDictamenParcial { get; set; }
        public string ArchivoNombreDictamenFinal { get; set; }
        public byte[] ArchivoDictamenFinal { get; set; }
        public string ArchivoNombreConstanciaPublicidad { get; set; }
        public byte[] ArchivoConstanciaPublicidad { get; set; }
        public Anteproyecto Anteproyecto { get; set; }
    }

    public class ExencionDTO
    {
        public short Codigo { get; set; }
        public string pregunta1 { get; set; }
        public string pregunta2 { get; set; }
        public bool publicacion { get; set; }
        public bool autorizado { get; set; }
        public List<ArchivoExencionDTO> Archivos { get; set; } = new List<ArchivoExencionDTO>();
    }

    public class ArchivoExencionDTO
    {
        public string ArchivoNombre { get; set; }
        public byte[] Archivo { get; set; }
    }

    public class EmergenciaDTO
    {
        public short Codigo { get; set; }
        public string pregunta1 { get; set; }
        public string pregunta2 { get; set; }
        public byte Sector { get; set; }
    }

    public class RespuestaEmergenciaDTO
    {
        /// <summary>
        /// Unlike RespuestaEmergencia it has no Usuario property; the question properties jump from
        /// pregunta13 to pregunta24, as in the entity.
        /// </summary>
        public int Codigo { get; set; }
        public short CodigoAnteproyecto { get; set; }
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
        public List<ArchivoEmergenciaDTO> Archivos { get; set; } = new List<ArchivoEmergenciaDTO>();
    }

    public class ArchivoEmergenciaDTO
    {
        public string ArchivoNombre { get; set; }
        public byte[] Archivo { get; set; }
    }

    public class RespuestaAltoImpactoDTO
    {
        public int Codigo { get; set; }
        public short CodigoAnteproyecto { get; set; }
        public List<ArchivoAltoImpactoDTO> Archivos { get; set; } = new List<ArchivoAltoImpactoDTO>();
    }

    public class ArchivoAltoImpactoDTO
    {
        public string ArchivoNombre { get; set; }
        public byte[] Archivo { get; set; }
    }

    public class RespuestaImpactoMedioDTO
    {
        public int Codigo { get; set; }
        public short CodigoAnteproyecto { get; set; }
        public List<ArchivoImpactoMedioDTO> Archivos { get; set; } = new List<ArchivoImpactoMedioDTO>();
    }

    public class ArchivoImpactoMedioDTO
    {
        public string ArchivoNombre { get; set; }
        public byte[] Archivo { get; set; }
    }

    public class AccionRegulacionPropuestaDTO
    {
        public int Codigo { get; set; }
        public string Accion { get; set; }
        public string NombredelTramite { get; set; }
        /// <summary>
        /// The three questionnaire codes are nullable and independent; nothing here requires any of
        /// them to be set.
        /// </summary>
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

    public class CalculadoraImpactoDTO
    {
        public int Codigo { get; set; }
        public short CodigoAnteproyecto { get; set; }
        /// <summary>
        /// Plain bytes with no range check here, so any value from 0 to 255 is accepted.
        /// </summary>
        public byte TipoRegulacion { get; set; }
        public byte TipoOrdenamiento { get; set; }
        public byte TipoAIR { get; set; }
        public byte TipoAccion { get; set; }
    }

    /// <summary>
    /// Has no Usuario or Fecha, both of which the ActualizacionPeriodica entity has.
    /// </summary>
    public class ActualizacionPeriodicaDTO
    {
        public int Codigo { get; set; }
        public short CodigoAnteproyecto { get; set; }
        /// <summary>
        /// Nullable, so an update may carry no AIR code.
        /// </summary>
        public int? CodigoAIR { get; set; }
        public string Descripcion { get; set; }
        public short Estatus { get; set; }
        public List<ArchivoActualizacionDTO> Archivos { get; set; } = new List<ArchivoActualizacionDTO>();
    }

    public class ArchivoActualizacionDTO
    {
        public string ArchivoNombre { get; set; }
        public byte[] Archivo { get; set; }
    }
}
