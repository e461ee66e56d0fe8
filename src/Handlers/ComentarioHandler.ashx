<%@ WebHandler Language="C#" Class="MIR.Handlers.ComentarioHandler" %>
