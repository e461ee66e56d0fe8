<%@ WebHandler Language="C#" Class="MIR.Handlers.ExencionHandler" %>
