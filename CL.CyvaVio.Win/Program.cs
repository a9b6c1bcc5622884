using CL.CyvaVio.Data;
using CL.CyvaVio.Win.TR_worker.Workers;
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace CL.CyvaVio.Win
{
    internal static class Program
    {
        public static bool hrActualizacionesInstalado = false;
        public static bool instalacionLocalRealizada = false;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            hrActualizacionesInstalado = Util.Util.ExisteArchivoInicioAutomatico();
            EstableceAmbienteLocal();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            FormMain formMain = new FormMain();
            // 2 * 60 * 60 * 1000 = 7,200,000 ms, two hours. This Windows Forms timer ticks on the
            // UI thread, like the Load run.
            Timer timerActualizacion = new Timer { Interval = 2 * 60 * 60 * 1000, Enabled = true }; //cada 2 horas
            timerActualizacion.Tick += (sender, e) => ActualizacionAutomatica(formMain);
            // Runs one cycle at startup so the first check does not wait for the first tick.
            formMain.Load += (sender, e) => ActualizacionAutomatica(formMain);
            Application.Run(formMain);
        }

        /// <summary>
        /// Carpetas, base de datos local y sus tablas, archivo versiones.csv y token del servidor de actualizaciones
        /// </summary>
        public static void EstableceAmbienteLocal()
        {
            // Must be set first, because every folder below and in the workers is built by plain
            // concatenation onto this value.
            Util.Util.RutaInstalacionHR = Util.Util.TraeRutaInstalacion();
            string rutaHRActualizaciones = Util.Util.RutaInstalacionHR + "HRACTUALIZACIONES\\";
            // CreateDirectory does nothing for folders that already exist, so this can run on
            // every start.
            foreach (string carpeta in new[] { "BD", "DOCS", "INSTALLERS", "INSTALLERS\\INSTARED", "UPDATES" })
                Directory.CreateDirectory(rutaHRActualizaciones + carpeta);

            AccessDal accessDal = new AccessDal();
            accessDal.CrearBaseDatos(Util.Util.BaseDatosHRACTUALIZACIONES);
            foreach (string tabla in new[] { "HRProductos", "HRPlusEnterprise", "HRArchivosLocal", "HRWorkerTask" })
                accessDal.CreaTablaAmbienteLocal(Util.Util.BaseDatosHRACTUALIZACIONES, tabla);

            DescargarArchivoVersiones();
            Util.Util.ObtenerToken();
            instalacionLocalRealizada = Util.Util.ExisteAmbienteLocalInstalado();
        }

        public static void DescargarArchivoVersiones()
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    // Any WebException is swallowed, so a versiones.csv from an earlier run stays
                    // in use when the server cannot be reached.
                    byte[] versiones = client.DownloadData(Util.Util.UrlArchivoCsv);
                    File.WriteAllBytes(Util.Util.RutaInstalacionHR + Util.Util.CarpetaDescargaArchivoVersiones + "versiones.csv", versiones);
                }
            }
            catch (WebException)
            {
            }
        }

        /// <summary>
        /// Ciclo de actualizacion automatica: al inicio y luego cada 2 horas
        /// </summary>
        internal static void ActualizacionAutomatica(FormMain formMain)
        {
            // Refreshed every cycle because downloads send Util.token as a bearer header.
            DescargarArchivoVersiones();
            Util.Util.ObtenerToken();

            formMain.ActualizarUI();
            // The constructor reads the open FormMain from Application.OpenForms, so this needs
            // the form to be open.
            TR_Worker_Main trWorker = new TR_Worker_Main();
            trWorker.TR_Worker_TMain();
            formMain.MostrarHoraEjecucion();

            // TR_Worker_TMain only starts background workers, so this reads HRWorkerTask as it is
            // now, which may not include the checks just started.
            if (trWorker.ActualizacionesDisponibles())
                formMain.MostrarMensajeBandejaSistema("Existen actualizaciones disponibles para sus productos HR", 10);
        }
    }
}
