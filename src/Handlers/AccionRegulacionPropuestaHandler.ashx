<%@ WebHandler Language="C#" Class="MIR.Handlers.AccionRegulacionPropuestaHandler" %>
