<%@ WebHandler Language="C#" Class="MIR.Handlers.SecretariaHandler" %>
