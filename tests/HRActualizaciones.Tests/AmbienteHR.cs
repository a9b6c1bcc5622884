using CL.CyvaVio.Data;
using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.CSharp;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HRActualizaciones.Tests
{
    /// <summary>
    /// A temporary HR installation (the \Vblnprd.ini file, GLPAR without licence, module exes), whose local
    /// environment is made by HRActualizaciones' own start (Program.EstableceAmbienteLocal).
    /// </summary>
    public class AmbienteHR : IDisposable
    {
        public static readonly string ArchivoIni = Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\Vblnprd.ini";
        /// <summary>
        /// Each fixture gets its own folder: "hrtest" plus 8 hex characters of a new GUID.
        /// </summary>
        public readonly string Base = Path.Combine(Path.GetTempPath(), "hrtest" + Guid.NewGuid().ToString("N").Substring(0, 8));
        public string RutaHR => Base + "/HR\\";
        public string Docs => RutaHR + "HRACTUALIZACIONES\\DOCS\\";
        /// <summary>
        /// Field initialisers run before the constructor overwrites the ini, so this keeps the
        /// machine's previous content. Null means there was no file, and Dispose deletes it.
        /// </summary>
        private readonly string iniRespaldo = File.Exists(ArchivoIni) ? File.ReadAllText(ArchivoIni) : null;

        public AmbienteHR()
        {
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("es-CL");
            Directory.SetCurrentDirectory(Path.GetDirectoryName(typeof(AmbienteHR).Assembly.Location)); //the programs run from their folder
            Directory.CreateDirectory(Base + "/HR/PAR");
            Directory.CreateDirectory(Base + "/HR/HRACTUALIZACIONES/DOCS");
            File.WriteAllText(ArchivoIni, "[Key]\r\nKey1=" + Base + "/HR\r\n");

            object registros;
            var glpar = (ADODB.Connection)new ADOX.Catalog().Create("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Base + "/HR/PAR/GLPAR.mdb;");
            glpar.Execute("CREATE TABLE HRRegClave (HRClvAno TEXT(4), HRRutCli TEXT(12), HRClvEstado INTEGER)", out registros);
            glpar.Execute("INSERT INTO HRRegClave VALUES ('2025', '76123456-7', 0)", out registros);
            glpar.Execute("INSERT INTO HRRegClave VALUES ('2026', '76123456-7', 0)", out registros);
            glpar.Execute("CREATE TABLE HRProdCli (HRAno INTEGER, HRProdid INTEGER, HREstado INTEGER)", out registros);
            glpar.Close();

            CrearExe(Base + "/HR/HRREN26.exe", "3.1.4.0");
            CrearExe(Base + "/HR/BIN/Lic32_26.exe", "1.0.0.0");

            // DefaultThreadCurrentCulture only affects threads created later, so the constructor's
            // own thread is set too before the environment is built.
            CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture;
            CL.CyvaVio.Win.Program.EstableceAmbienteLocal();
            EscribirVersiones("2026;REN;3.1.4;1;M;http://127.0.0.1:1/paquetes/2026_REN_3.1.4.zip");
        }

        public void EscribirVersiones(params string[] filas)
        {
            // Replaces the whole file, so each call leaves exactly the rows given.
            File.WriteAllLines(Docs + "versiones.csv", filas);
        }

        /// <summary>A managed exe whose file version (and product version, when given) is the one given and whose Main runs the body given.</summary>
        public static void CrearExe(string ruta, string versionArchivo, string cuerpoMain = "", string versionProducto = null)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ruta));
            var parametros = new CompilerParameters { GenerateExecutable = true, OutputAssembly = ruta };
            var resultado = new CSharpCodeProvider().CompileAssemblyFromSource(parametros,
                "[assembly: System.Reflection.AssemblyFileVersion(\"" + versionArchivo + "\")] " +
                (versionProducto == null ? "" : "[assembly: System.Reflection.AssemblyInformationalVersion(\"" + versionProducto + "\")] ") + "class Modulo { static void Main() { " + cuerpoMain + " } }");
            Assert.False(resultado.Errors.HasErrors);
        }

        /// <summary>Serves, once, a zip of the given files at http://127.0.0.1:port/paquetes/NAME (any last segment: the RUT).</summary>
        public static string ServirPaquete(string nombreZip, params (string nombre, byte[] contenido)[] archivos)
        {
            var memoria = new MemoryStream();
            // leaveOpen keeps memoria usable, and disposing the archive first writes the zip's
            // central directory before ToArray.
            using (var zip = new ZipArchive(memoria, ZipArchiveMode.Create, true))
                foreach (var archivo in archivos)
                    using (var entrada = zip.CreateEntry(archivo.nombre).Open())
                        entrada.Write(archivo.contenido, 0, archivo.contenido.Length);

            // A port in 20000..39999. Start throws if it is already in use.
            int puerto = 20000 + new Random().Next(20000);
            var servidor = new HttpListener();
            servidor.Prefixes.Add("http://127.0.0.1:" + puerto + "/");
            servidor.Start();
            // Only one BeginGetContext is issued, so exactly one request is answered.
            servidor.BeginGetContext(resultado =>
            {
                HttpListenerContext contexto = servidor.EndGetContext(resultado);
                // Prefix match, so any trailing segment gets the zip. Other paths get a 404 with
                // an empty body.
                byte[] cuerpo = contexto.Request.Url.AbsolutePath.StartsWith("/paquetes/" + nombreZip) ? memoria.ToArray() : new byte[0];
                contexto.Response.StatusCode = cuerpo.Length > 0 ? 200 : 404;
                contexto.Response.OutputStream.Write(cuerpo, 0, cuerpo.Length);
                contexto.Response.Close();
            }, null);
            return "http://127.0.0.1:" + puerto + "/paquetes/" + nombreZip;
        }

        /// <summary>Pumps the window messages until the condition holds (or fails after a minute).</summary>
        public static void Esperar(Func<bool> condicion)
        {
            DateTime limite = DateTime.Now.AddMinutes(1);
            while (!condicion())
            {
                Assert.True(DateTime.Now < limite, "the condition did not hold in time");
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        /// <summary>The texts of the message boxes that the window thread has shown.</summary>
        public static readonly ConcurrentQueue<string> Mensajes = new ConcurrentQueue<string>();

        private static readonly BlockingCollection<Action> trabajosVentanas = new BlockingCollection<Action>();

        /// <summary>
        /// Runs the body on the one STA window thread of the test run, as the programs' main thread: not on the runner's
        /// SynchronizationContext, and always the same thread, since Mono's WinForms context posts to the first one.
        /// </summary>
        public static void EnHiloVentanas(Action cuerpo)
        {
            // Created lazily without a lock. This relies on DisableTestParallelization so that
            // only one caller gets here at a time.
            if (hiloVentanas == null)
            {
                hiloVentanas = new Thread(() =>
                {
                    foreach (Action trabajo in trabajosVentanas.GetConsumingEnumerable())
                        trabajo();
                }) { IsBackground = true };
                hiloVentanas.SetApartmentState(ApartmentState.STA);
                hiloVentanas.Start();
            }
            Exception error = null;
            var terminado = new ManualResetEventSlim();
            //the message boxes are acknowledged, as their own timer closes them on Windows
            var aceptarMensajes = new System.Threading.Timer(estado =>
            {
                // Runs on a pool thread every 500 ms. The list is copied before closing, and Close
                // is marshalled to the form's own thread.
                foreach (Form mensaje in Application.OpenForms.Cast<Form>().Where(o => o.GetType().Name == "MessageBoxForm").ToList())
                {
                    Mensajes.Enqueue((string)mensaje.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mensaje));
                    mensaje.BeginInvoke(new Action(mensaje.Close));
                }
            }, null, 500, 500);
            trabajosVentanas.Add(() =>
            {
                // The exception is caught so the single window thread keeps serving later jobs. It
                // is rethrown on the caller below.
                try { cuerpo(); }
                catch (Exception e) { error = e; }
                terminado.Set();
            });
            bool termino = terminado.Wait(TimeSpan.FromMinutes(3));
            // The acknowledging timer is stopped whether or not the body finished.
            aceptarMensajes.Dispose();
            Assert.True(termino, "the window thread did not end");
            if (error != null)
                throw new Exception("on the window thread", error);
        }

        private static Thread hiloVentanas;

        public void Dispose()
        {
            if (iniRespaldo != null)
                File.WriteAllText(ArchivoIni, iniRespaldo);
            else
                File.Delete(ArchivoIni);
            Directory.Delete(Base, true);
        }
    }

    /// <summary>
    /// Every test in the "HR" collection shares one AmbienteHR, which is disposed after the last of
    /// them.
    /// </summary>
    [CollectionDefinition("HR")]
    public class ColeccionHR : ICollectionFixture<AmbienteHR>
    {
    }
}
