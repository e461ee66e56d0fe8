<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Login.aspx.cs" Inherits="MIR.Login" %>
<!DOCTYPE html>
<html lang="es">
<head>
    <meta charset="utf-8" />
    <title>MIR - Iniciar sesión</title>
    <link rel="stylesheet" href="Content/mir.css" />
</head>
<body>
    <form id="login" class="caja">
        <h2>MIR</h2>
        <label for="usuario">Usuario</label>
        <input id="usuario" name="usuario" autocomplete="username" required autofocus />
        <label for="password">Contraseña</label>
        <input id="password" name="password" type="password" autocomplete="current-password" required />
        <p id="error" class="error"></p>
        <button type="submit">Entrar</button>
    </form>
    <script src="Scripts/mir.js"></script>
    <script>
        document.getElementById('login').addEventListener('submit', function (e) {
            e.preventDefault();
            var error = document.getElementById('error');
            error.textContent = '';
            llamar('Login.aspx', 'ValidarUsuario', {
                usuario: document.getElementById('usuario').value,
                password: document.getElementById('password').value
            }).then(function (r) {
                if (r.Success) location.href = r.Url;
                else error.textContent = 'Usuario o contraseña incorrectos';
            }).catch(function (ex) { error.textContent = 'No se pudo iniciar sesión: ' + ex.message; });
        });
    </script>
</body>
</html>
