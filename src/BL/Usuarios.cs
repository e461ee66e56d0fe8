/*
 * Manages user accounts, per-menu permissions and menu rows through the Datos helper, whose SQL
 * fragments bind @p0 and @p1 to the following arguments in order. Passwords are checked and saved
 * only as the hash from Cifrar, so login checks and saves must both go through it. Loading a user
 * also fills its permission list. Each permission gets its Menu from a full read of the menu
 * table. The generic getters take a selector, so callers turn entities into DTOs or single values
 * themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Entities;
using Entities.DTO;
using Exceptions;

namespace BL
{
    public class Usuarios
    {
        /// <summary>La contraseña se guarda como SHA-256 en hexadecimal.</summary>
        private static string Cifrar(string password)
        {
            using (var sha = SHA256.Create())
            {
                // A null password hashes the same as an empty one. Each byte becomes two lowercase
                // hex digits, so the result is always 64 characters.
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty)).Select(b => b.ToString("x2")));
            }
        }

        public bool UserNamePassExist(string usuario, string password)
        {
            // A null login is sent as an empty string; true when at least one row has this login
            // and the hash of the given password.
            return Convert.ToInt32(Datos.Escalar("SELECT count(*) FROM usuario WHERE login = @p0 AND password = @p1", usuario ?? string.Empty, Cifrar(password))) > 0;
        }

        private static List<Usuario> Cargar(string filtro, object valor)
        {
            var usuarios = Datos.Tabla<Usuario>(filtro, valor);
            foreach (var usuario in usuarios)
                usuario.UsuarioPermiso = Permisos(usuario.Codigo, "");
            return usuarios;
        }

        private static List<UsuarioPermiso> Permisos(short codigoUsuario, string condicion)
        {
            // The menu table is read whole on every call, so Cargar reads it once per user found;
            // a permission whose CodigoMenu has no menu row makes the indexer throw
            // KeyNotFoundException.
            var menus = Datos.Tabla<Menu>("").ToDictionary(m => m.Codigo);
            // condicion is appended after the user filter, so it must be empty or begin with AND.
            var permisos = Datos.Tabla<UsuarioPermiso>("WHERE codigousuario = @p0 " + condicion, codigoUsuario);
            foreach (var permiso in permisos)
                permiso.Menu = menus[permiso.CodigoMenu];
            return permisos;
        }

        public T ObtenerPorUsuario<T>(string login, Func<Usuario, T> selector)
        {
            // FirstOrDefault yields default(T) when no user has this login, for example null for a
            // reference selector or 0 for an int one.
            return Cargar("WHERE login = @p0", login).Select(selector).FirstOrDefault();
        }

        public T ObtenerPorId<T>(short codigo, Func<Usuario, T> selector)
        {
            return Cargar("WHERE codigo = @p0", codigo).Select(selector).FirstOrDefault();
        }

        /// <summary>Los permisos de lectura del usuario sobre páginas (renglones de menú con Url).</summary>
        public List<T> ObtenerPermisosList<T>(short codigoUsuario, Func<UsuarioPermiso, T> selector)
        {
            return Permisos(codigoUsuario, "AND lectura AND codigomenu IN (SELECT codigo FROM menu WHERE url IS NOT NULL)").Select(selector).ToList();
        }

        /// <summary>Los renglones de menú que agrupan páginas: los que no tienen Url.</summary>
        public List<T> ObtenerMenuPadre<T>(Func<Menu, T> selector)
        {
            return Datos.Tabla<Menu>("WHERE url IS NULL ORDER BY orden").Select(selector).ToList();
        }

        public void Save(UsuarioDTO item)
        {
            if (string.IsNullOrWhiteSpace(item.Nombre))
                throw new UsuarioException("El nombre es obligatorio");
            if (string.IsNullOrWhiteSpace(item.Login))
                throw new UsuarioException("El usuario es obligatorio");
            if (item.Codigo == 0 && string.IsNullOrEmpty(item.Password))
                throw new UsuarioException("La contraseña es obligatoria");
            // Excluding the user's own code lets an edit keep its login; a new user has Codigo 0,
            // so every row whose code is not 0 and has the same login counts.
            if (Convert.ToInt32(Datos.Escalar("SELECT count(*) FROM usuario WHERE login = @p0 AND codigo <> @p1", item.Login, item.Codigo)) > 0)
                throw new UsuarioException("El usuario " + item.Login + " ya existe");

            var usuario = Datos.Copiar<Usuario>(item);
            // The hash is set even when the password is empty; for an existing user that case goes
            // to the next branch, which passes only the name and login columns to Actualizar.
            usuario.Password = Cifrar(item.Password);
            if (item.Codigo == 0)
                Datos.Insertar(usuario);
            else if (string.IsNullOrEmpty(item.Password))
                Datos.Actualizar(usuario, "Nombre", "ApellidoPaterno", "ApellidoMaterno", "Login");
            else
                Datos.Actualizar(usuario);
        }

        /// <summary>Reemplaza los permisos de cada usuario de la lista por los de la lista.</summary>
        public void SavePermisos(List<UsuarioPermiso> permisos)
        {
            // Deletes every permission of each user that appears in the list before reinserting; a
            // user absent from the list keeps theirs, and an empty list changes nothing.
            foreach (var codigoUsuario in permisos.Select(p => p.CodigoUsuario).Distinct())
                Datos.Ejecutar("DELETE FROM usuariopermiso WHERE codigousuario = @p0", codigoUsuario);
            foreach (var permiso in permisos)
                Datos.Insertar(permiso, null);
        }
    }

    public class UsuariosPermisos
    {
        /// <summary>Si el usuario tiene Lectura sobre el renglón de menú cuya Url es la página.</summary>
        public bool ObtenerPermiso(string pagina, string login)
        {
            // Both sides go through lower(), so the Url match ignores case; only rows with Lectura
            // set count.
            return Convert.ToInt32(Datos.Escalar(
                "SELECT count(*) FROM usuariopermiso p JOIN usuario u ON u.codigo = p.codigousuario JOIN menu m ON m.codigo = p.codigomenu " +
                "WHERE u.login = @p0 AND lower(m.url) = lower(@p1) AND p.lectura", login, pagina)) > 0;
        }
    }

    public class Menus
    {
        public List<T> Filter<T>(Func<Menu, T> selector)
        {
            return Datos.Tabla<Menu>("ORDER BY orden").Select(selector).ToList();
        }
    }
}
