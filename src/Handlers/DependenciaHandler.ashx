<%@ WebHandler Language="C#" Class="MIR.Handlers.DependenciaHandler" %>
