/*
 * Starts the updater as a single instance and resolves the install paths. It makes sure the
 * updates folder exists, fetches a token, and notes whether the Startup shortcut already existed
 * before writing it. It launches HRActualizaciones if that is still not running after a 12-second
 * wait, then runs MainForm.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;

namespace WindowsFormsApp
{
    internal static class Program
    {
        /// <summary>
        /// True when the Startup shortcut existed before this run wrote it.
        /// </summary>
        public static bool hrActualizacionesInstalado = false;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            var appAlreadyRunning = Process.GetCurrentProcess().ProcessName;
            var procs = Util.ObtenerProcesos(appAlreadyRunning).Length;

            // The count includes this process.
            if (procs > 1)
            {
                //Application is already running. Exit.
                return;
            }

            // The trailing backslash is dropped before ACT\UPDATE is appended, so C:\App\HR\
            // becomes C:\App\HRACT\UPDATE.
            Util.RutaInstalacionHR = Util.TraeRutaInstalacion();
            //Ruta instalación HR
            Util.RutaInstalacionHRActualizaciones =
                Util.RutaInstalacionHR.Remove(Util.RutaInstalacionHR.Length - 1, 1) + "ACT\\UPDATE";

            var rutCarpetaUpdates = Util.RutaInstalacionHR + Util.CarpetaDescargaHRActualizacionesAPP ;

            if (!Directory.Exists(rutCarpetaUpdates))
            {
                Directory.CreateDirectory(rutCarpetaUpdates);
            }


            // The result is ignored, and on failure Util.token stays null.
            Util.ObtenerToken();

            hrActualizacionesInstalado = Util.ExisteArchivoInicioAutomatico();
            Util.EstableceArchivoInicioAutomatico();

            if (Util.ObtenerProcesos("HRActualizaciones").Length == 0)
            {
                // The second check gives the app time to start on its own.
                Thread.Sleep(12 * 1000); //Tmpo de 12 seg episo
                if (Util.ObtenerProcesos("HRActualizaciones").Length == 0)
                {
                    Util.AbrirAppExterna(Util.RutaInstalacionHRActualizaciones + "\\HRActualizaciones.exe");
                }
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }

       
    }
}
