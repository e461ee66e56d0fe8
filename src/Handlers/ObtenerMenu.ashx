<%@ WebHandler Language="C#" Class="MIR.Handlers.ObtenerMenu" %>
