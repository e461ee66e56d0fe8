/*
 * Eleven exception types, one per business area. Each passes only a message to Exception, with no
 * inner exception or extra data, so callers tell them apart by type alone.
 */
using System;

namespace Exceptions
{
    // Las lanza el BL con un mensaje para el usuario cuando un guardado no puede hacerse.
    public class SecretariaException : Exception { public SecretariaException(string mensaje) : base(mensaje) { } }
    public class CargoException : Exception { public CargoException(string mensaje) : base(mensaje) { } }
    public class DependenciaException : Exception { public DependenciaException(string mensaje) : base(mensaje) { } }
    /// <summary>
    /// Usuarios.Save throws this for a missing name, login or new-user password, and for a login
    /// already taken by another user.
    /// </summary>
    public class UsuarioException : Exception { public UsuarioException(string mensaje) : base(mensaje) { } }
    public class AnteproyectoException : Exception { public AnteproyectoException(string mensaje) : base(mensaje) { } }
    public class AIRException : Exception { public AIRException(string mensaje) : base(mensaje) { } }
    public class ExencionException : Exception { public ExencionException(string mensaje) : base(mensaje) { } }
    public class EmergenciaException : Exception { public EmergenciaException(string mensaje) : base(mensaje) { } }
    public class RespuestaImpactoException : Exception { public RespuestaImpactoException(string mensaje) : base(mensaje) { } }
    public class CalculadoraImpactoException : Exception { public CalculadoraImpactoException(string mensaje) : base(mensaje) { } }
    public class ActualizacionException : Exception { public ActualizacionException(string mensaje) : base(mensaje) { } }
}
