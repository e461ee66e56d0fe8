using System;
using System.Configuration;
using System.IO;
using System.Web.Hosting;

namespace LoggerL
{
    /// <summary>
    /// Agrega una línea por evento (fecha, nivel, usuario, mensaje o excepción) al archivo que indica
    /// la llave RutaLog de la configuración.
    /// </summary>
    public class Logger
    {
        private static readonly object candado = new object();

        public void Info(string mensaje, string usuario)
        {
            Escribir("INFO", usuario, mensaje);
        }

        public void Error(Exception ex)
        {
            Escribir("ERROR", string.Empty, ex.ToString());
        }

        private static void Escribir(string nivel, string usuario, string mensaje)
        {
            string ruta = ConfigurationManager.AppSettings["RutaLog"] ?? "~/App_Data/mir.log";
            if (ruta.StartsWith("~"))
                ruta = HostingEnvironment.MapPath(ruta) ?? ruta.TrimStart('~', '/');

            lock (candado)
            {
                File.AppendAllText(ruta, string.Format("{0:yyyy-MM-dd HH:mm:ss}\t{1}\t{2}\t{3}{4}", DateTime.Now, nivel, usuario, mensaje, Environment.NewLine));
            }
        }
    }
}
