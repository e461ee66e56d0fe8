<%@ WebHandler Language="C#" Class="MIR.Handlers.OpcionCalculadoraHandler" %>
