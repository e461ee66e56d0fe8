<%@ WebHandler Language="C#" Class="MIR.Handlers.CargoHandler" %>
