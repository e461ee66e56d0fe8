<%@ WebHandler Language="C#" Class="MIR.Handlers.EstadoHandler" %>
