using CL.CyvaVio.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace CL.CyvaVio.Util
{
    public static partial class Util
    {
        public static class WorkerParams
        {
            public static Dictionary<string, string> WorkerPool = new Dictionary<string, string>();
        }

        public static class Enumeraciones
        {
            public enum ModuloEstado
            {
                NoInstalado = 1,
                NoLicenciado = 2,
                ActualizacionPendiente = 3,
                Instalado = 4
            }
        }

        //Simbologia estado productos (pestaña INFORMACIÓN)
        public static Color ObtieneColor(string moduloEstado)
        {
            // Keys must match exactly, case included. "ActualizacionPendiente" has no space,
            // unlike the other states. Any other text gets the default control colour.
            switch (moduloEstado)
            {
                case "No Licenciado": return Color.LightPink;
                case "No Instalado": return Color.Silver;
                case "Instalado": return Color.LightGreen;
                case "ActualizacionPendiente": return Color.Khaki;
                default: return SystemColors.Control;
            }
        }

        /// <summary>
        /// Uses the same state strings as ObtieneColor. Unknown text yields an empty tooltip.
        /// </summary>
        public static string ObtieneModuloToolTip(string moduloEstado)
        {
            switch (moduloEstado)
            {
                case "No Licenciado": return "No Licenciado. A pesar que esta instalado debe activar en modulo Licencias!";
                case "No Instalado": return "No instalado. Al presionar boton comprueba ejecutable y descarga para luego dar la opcion de instalar";
                case "Instalado": return "Licenciado y/o actualizado con las ultimas versiones vigentes";
                case "ActualizacionPendiente": return "Desactualizado. Esta Instalado pero faltan instalar actualizaciones, al presionar boton comprueba\r\npara luego dar la opcion de instalar";
                default: return string.Empty;
            }
        }

        public static string ObtieneBotonToolTip(string botonAccion)
        {
            switch (botonAccion)
            {
                case "Comprobar": return "Comprueba y descarga instalador Master para posteriormente poder instalar";
                case "Instalar": return "Instala la version Master descargada";
                case "Actualizar": return "Instala la version disponible descargada";
                default: return string.Empty;
            }
        }

        //Mono: las ventanas se crean solo en el hilo de la ventana principal; null cuando ya se esta en el
        public static Form VentanaPrincipalEnOtroHilo()
        {
            // OpenForms[0] is taken as the main window. With no open form this returns null, so
            // callers run on the current thread.
            Form ventanaPrincipal = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
            return ventanaPrincipal != null && ventanaPrincipal.InvokeRequired ? ventanaPrincipal : null;
        }

        public static bool ExisteAmbienteLocalInstalado()
        {
            // This is the file TraeRutaInstalacion reads the install path from. Only its existence
            // is checked here.
            return File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\Vblnprd.ini");
        }

        public static bool EstaAppExternaAbierta(string ejecutableNombre)
        {
            return ObtenerProcesos(ejecutableNombre).Length > 0;
        }

        //Procesos del programa; en Mono corren como mono-sgen y su linea de comando ejecuta <nombre>.exe
        public static Process[] ObtenerProcesos(string programaNombre)
        {
            IEnumerable<Process> procesos = Process.GetProcessesByName(programaNombre);
            // Type.GetType("Mono.Runtime") is non-null only when running under Mono. Every
            // process's command line is then read, so the cost grows with the number of running
            // processes.
            if (Type.GetType("Mono.Runtime") != null)
                procesos = procesos.Concat(Process.GetProcesses().Where(o => EjecutaPrograma(o.Id, programaNombre + ".exe")));
            // A process can match both by name and by command line. Grouping by Id keeps one entry
            // per process.
            return procesos.GroupBy(o => o.Id).Select(o => o.First()).ToArray();
        }

        private static bool EjecutaPrograma(int procesoId, string ejecutableNombre)
        {
            try
            {
                // cmdline holds NUL-separated arguments. Skip(1) drops the runtime binary and
                // arguments starting with '-' are passed over. Example: mono-sgen, --debug,
                // /opt/app/Foo.exe yields /opt/app/Foo.exe.
                string programa = File.ReadAllText("/proc/" + procesoId + "/cmdline").Split('\0').Skip(1).FirstOrDefault(o => !o.StartsWith("-"));
                return programa != null && Path.GetFileName(programa).Equals(ejecutableNombre, StringComparison.OrdinalIgnoreCase);
            }
            catch (IOException)
            {
                // The process may have exited between listing and reading, or /proc may not exist.
                // Both count as no match.
                return false;
            }
        }

        public static bool AbrirAppExterna(string rutaArchivo, EventHandler appExternaCerrada, string datos)
        {
            return AbrirAppExterna(rutaArchivo, appExternaCerrada, o => o.Arguments = datos);
        }

        public static bool AbrirAppExternaEspecial(string rutaArchivo, EventHandler appExternaCerrada, string datos)
        {
            // Same as AbrirAppExterna, but datos goes into StartInfo.Domain instead of the
            // command-line arguments.
            return AbrirAppExterna(rutaArchivo, appExternaCerrada, o => o.Domain = datos);
        }

        private static bool AbrirAppExterna(string rutaArchivo, EventHandler appExternaCerrada, Action<ProcessStartInfo> datos)
        {
            try
            {
                // Exited is raised on the thread of the handler's target when that target
                // implements ISynchronizeInvoke, such as a form; otherwise it runs on a
                // thread-pool thread. A null handler throws here and the method returns false.
                Process pAppExt = new Process { EnableRaisingEvents = true, SynchronizingObject = appExternaCerrada.Target as ISynchronizeInvoke };
                pAppExt.StartInfo.FileName = Path.GetFullPath(rutaArchivo);
                // The program runs from its own folder, so relative paths inside it resolve there.
                pAppExt.StartInfo.WorkingDirectory = Path.GetDirectoryName(pAppExt.StartInfo.FileName);
                datos(pAppExt.StartInfo);
                pAppExt.Exited += appExternaCerrada;
                return pAppExt.Start();
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool DesvincularRABRAD(string ubicacion, string anio, string productoTipoRABRAD)
        {
            try
            {
                // anio.Substring(2) keeps the digits after the first two. With anio "2024" and
                // type "X" this matches HRX24*.exe, plus Enterprise*.xml, searched recursively
                // under ubicacion as given. A failure part way returns false with earlier files
                // already deleted.
                var archivos = ObtieneArchivosLocal(ubicacion, "HR" + productoTipoRABRAD + anio.Substring(2), false)
                    .Concat(ObtieneArchivosLocal(ubicacion, "Enterprise", false, "xml"));
                foreach (var archivo in archivos)
                    archivo.Delete();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static List<string> ObtieneCarpetasRABRAD()
        {
            return ObtieneCarpetas(o => o.StartsWith("RAB") || o.StartsWith("RAD"));
        }

        public static List<string> ObtieneCarpetasTraspasos()
        {
            return ObtieneCarpetas(o => o.Contains("TRASPASO"));
        }

        private static List<string> ObtieneCarpetas(Func<string, bool> nombreCarpeta)
        {
            if (!Directory.Exists(RutaInstalacionHR))
                return new List<string>();
            // Predicates receive the upper-cased folder name, so they must test upper-case text.
            return Directory.GetDirectories(RutaInstalacionHR).Where(o => nombreCarpeta(Path.GetFileName(o).ToUpper())).ToList();
        }

        //Un modulo HR del año esta instalado cuando su instalacion trae el modulo Licencias de ese año
        public static bool IsHRSoftwareInstalled(int itemAnio, string productoDescripcion)
        {
            // Example: itemAnio 2024 looks for Lic32_24*.exe under RutaInstalacionHR plus BIN,
            // subfolders included.
            return ObtenerHRArchivosExe("BIN\\", "Lic32_" + itemAnio.ToString().Substring(2)).Count > 0;
        }

        public static void EjecutarBat(string rutaArchivo)
        {
            try
            {
                // The path is quoted for cmd /c. WaitForExit blocks the caller until the batch
                // ends, and any start failure is ignored.
                var inicio = new ProcessStartInfo("cmd.exe", "/c \"" + rutaArchivo + "\"") { UseShellExecute = false, CreateNoWindow = true };
                using (var proceso = Process.Start(inicio))
                    proceso.WaitForExit();
            }
            catch (Exception)
            {
            }
        }

        public static List<ArchivoLocal> ObtenerHRArchivosExe()
        {
            // No name means every .exe below RutaInstalacionHR, searched recursively.
            return ObtenerHRArchivosExe(string.Empty, null);
        }
    }

    public static class UtilAppCliente
    {
        public enum WorkerTaskState
        {
            Complete = 0,
            Cancel = 4
        }
    }

    public static class ExtensionesString
    {
        //string.Split(string) de .NET Core, que .NET Framework 4.8 no tiene
        public static string[] Split(this string texto, string separador)
        {
            // StringSplitOptions.None keeps empty entries, so "a;;b" split on ";" gives three
            // parts.
            return texto.Split(new[] { separador }, StringSplitOptions.None);
        }
    }
}
