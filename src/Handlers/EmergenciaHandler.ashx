<%@ WebHandler Language="C#" Class="MIR.Handlers.EmergenciaHandler" %>
