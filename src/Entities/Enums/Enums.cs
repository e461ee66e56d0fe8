/*
 * Nine byte-backed enums whose members each carry a display label through StringValueAttribute.
 * Every enum here numbers its members from 1, so a zero-initialised field of any of these types
 * names no member.
 */
using System;

namespace Entities.Enums
{
    /// <summary>
    /// Limited to fields, which covers enum members; it only stores the label and does no lookup
    /// itself.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class StringValueAttribute : Attribute
    {
        public StringValueAttribute(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }

    public enum TipoComentarioEnum : byte
    {
        [StringValue("AIR")] AIR = 1,
        [StringValue("Anteproyecto")] Anteproyecto = 2
    }

    public enum TipoRegulacionEnum : byte
    {
        [StringValue("Nueva regulación")] Nueva = 1,
        [StringValue("Modificación")] Modificacion = 2,
        [StringValue("Abrogación")] Abrogacion = 3
    }

    public enum TipoOrdenamientoEnum : byte
    {
        [StringValue("Ley")] Ley = 1,
        [StringValue("Reglamento")] Reglamento = 2,
        [StringValue("Decreto")] Decreto = 3,
        [StringValue("Acuerdo")] Acuerdo = 4,
        [StringValue("Lineamientos")] Lineamientos = 5
    }

    public enum TipoAIREnum : byte
    {
        [StringValue("Alto impacto")] AltoImpacto = 1,
        [StringValue("Impacto moderado")] ImpactoModerado = 2,
        [StringValue("Emergencia")] Emergencia = 3,
        [StringValue("Exención")] Exencion = 4
    }

    public enum TipoAccionEnum : byte
    {
        [StringValue("Crea obligaciones")] Crea = 1,
        [StringValue("Modifica obligaciones")] Modifica = 2,
        [StringValue("Elimina obligaciones")] Elimina = 3
    }

    public enum TipoSectorEnum : byte
    {
        [StringValue("Salud")] Salud = 1,
        [StringValue("Medio ambiente")] MedioAmbiente = 2,
        [StringValue("Economía")] Economia = 3,
        [StringValue("Seguridad pública")] SeguridadPublica = 4,
        [StringValue("Protección civil")] ProteccionCivil = 5
    }

    public enum AIREstatus : byte
    {
        [StringValue("Validado")] Validado = 1,
        [StringValue("En proceso de dictamen")] EnProcesoDeDictamen = 2,
        [StringValue("Rechazado")] Rechazado = 3,
        [StringValue("Cálculo de fechas")] CalculoDeFechas = 4,
        [StringValue("Cuestionario en proceso")] CuestionarioEnProceso = 5,
        [StringValue("Aviso de intención realizado")] AvisoIntencionRealizado = 6,
        [StringValue("Concluido")] Concluido = 7
    }

    /// <summary>
    /// TipoTramite and UsuarioActual are also names of short properties in AIR and AIRDTO, and
    /// inside those classes the bare name refers to the property, not this enum.
    /// </summary>
    public enum TipoTramite : byte
    {
        [StringValue("Ordinario")] Ordinario = 1,
        [StringValue("Emergencia")] Emergencia = 2
    }

    public enum UsuarioActual : byte
    {
        [StringValue("Titular")] Titular = 1,
        [StringValue("Dependencia")] Dependencia = 2,
        [StringValue("Enlace")] Enlace = 3
    }
}
