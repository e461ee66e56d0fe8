<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CerrarSesion.aspx.cs" Inherits="MIR.CerrarSesion" %>
<!DOCTYPE html>
<html lang="es">
<head><meta charset="utf-8" /><title>MIR - Cerrar sesión</title></head>
<body>
    <form id="form1" runat="server">
        <p>Cerrando sesión... <a href="Login.aspx">Iniciar sesión</a></p>
    </form>
</body>
</html>
