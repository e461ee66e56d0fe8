<%@ WebHandler Language="C#" Class="MIR.Handlers.Subir" %>
