using CL.CyvaVio.Data;
using CL.CyvaVio.Entity;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using MainForm = WindowsFormsApp.MainForm;
using Xunit;
using Util = CL.CyvaVio.Util.Util;

namespace HRActualizaciones.Tests
{
    /// <summary>HRActualizacionesTool: MainForm with the paths its Program sets.</summary>
    [Collection("HR")]
    public class HerramientaTests
    {
        private readonly AmbienteHR ambiente;
        private readonly AccessDal accessDal = new AccessDal();
        private readonly string carpetaApp;
        private MainForm mainForm;

        public HerramientaTests(AmbienteHR ambiente)
        {
            this.ambiente = ambiente;
            Util.RutaInstalacionHR = ambiente.RutaHR;
            // Drops the last character of the HR path, which must be its trailing separator, and
            // appends ACT\UPDATE: "...\HR\" gives "...\HRACT\UPDATE".
            Util.RutaInstalacionHRActualizaciones = Util.RutaInstalacionHR.Remove(Util.RutaInstalacionHR.Length - 1, 1) + "ACT\\UPDATE";
            carpetaApp = Util.RutaInstalacionHR + Util.CarpetaDescargaHRActualizacionesAPP;
            Directory.CreateDirectory(carpetaApp);
            Directory.CreateDirectory(Util.RutaInstalacionHRActualizaciones);
            // A recent row in state 5 makes PuedeActualizarHRActualizaciones refuse, so busy rows
            // left by other tests are cleared before each test.
            BorrarWorkersOcupados();
            // Baseline: only REN, at the 3.1.4 it is installed with, so no module starts with a
            // notice.
            ambiente.EscribirVersiones("2026;REN;3.1.4;1;M;http://127.0.0.1:1/a");
            new CL.CyvaVio.Bussiness.MainBLL(); //HRActualizaciones has made and seeded the local database
        }

        /// <summary>
        /// Runs the body on the window thread with a fresh MainForm in mainForm, disposed when the
        /// body ends.
        /// </summary>
        private void ConMainForm(Action cuerpo)
        {
            AmbienteHR.EnHiloVentanas(() =>
            {
                using (mainForm = new MainForm())
                    cuerpo();
            });
        }

        private T Control<T>(string nombre) where T : Control
        {
            // Single makes a missing or duplicated control name fail the test.
            return (T)mainForm.Controls.Find(nombre, true).Single();
        }

        private void BorrarWorkersOcupados()
        {
            Ejecutar("delete from HRWorkerTask where HREstadoWorker in (2, 5)");
        }

        private void Ejecutar(string consulta)
        {
            accessDal.OpenBaseDatos("HRACTUALIZACIONES", out ADODB.Connection conexion);
            conexion.Execute(consulta, out object registros);
            accessDal.CloseBaseDatos(conexion);
        }

        private string[] Avisos()
        {
            // Each notice is a container whose first two children are the title and the version,
            // joined as "2026: HR-Contabilidad | Version disponible: 1.5.2 s3".
            return Control<Panel>("panelHRProductos").Controls.Cast<Control>().Select(o => o.Controls[0].Text + " | " + o.Controls[1].Text).ToArray();
        }

        private void InsertarWorker(int estadoWorker, DateTime fecha)
        {
            // "yyy" prints the year with at least three digits, so 2026 stays 2026; the same
            // pattern is used for the other worker rows.
            accessDal.InsertarWorker("HRACTUALIZACIONES", new WorkerTask { Anio = "2026", NombreCorto = "CON", EstadoWorker = estadoWorker, FechaOperacion = fecha.ToString("dd/MM/yyy HH:mm:ss") });
        }

        [Fact]
        public void StartsBeforeHRActualizacionesHasMadeItsLocalDatabase()
        {
            // A folder with no local database. The trailing separator is kept because paths are
            // appended to it. The static path is put back in finally so later tests see the real
            // one.
            Util.RutaInstalacionHR = ambiente.Base + "/nueva\\";
            try
            {
                ConMainForm(() => Assert.Contains(mainForm.productosAnioCatalogo, o => o.NombreCorto == "REN"));
            }
            finally
            {
                Util.RutaInstalacionHR = ambiente.RutaHR;
            }
        }

        [Fact]
        public void ModuleNoticesListOnlyModulesWithANewerVersion()
        {
            // CON rows from other tests may record an installed version that would hide the
            // notice.
            accessDal.BorrarWorker("HRACTUALIZACIONES", new WorkerTask { Anio = "2026", NombreCorto = "CON" });
            // Two rows share a version, so the higher download number wins, hence s3.
            ambiente.EscribirVersiones("2026;REN;3.1.4;1;M;http://127.0.0.1:1/a", "2026;CON;1.5.2;1;M;http://127.0.0.1:1/b", "2026;CON;1.5.2;3;M;http://127.0.0.1:1/c");
            ConMainForm(() =>
            {
                mainForm.VerificaHRProductosApp();
                Assert.Equal(new[] { "2026: HR-Contabilidad | Version disponible: 1.5.2 s3" }, Avisos());
                Assert.Equal("ver mas detalle", Control<LinkLabel>("linkLabelMensajeHRProductos").Text);

                // Download numbers compare as numbers: 10 beats 9, which as text it would not.
                ambiente.EscribirVersiones("2026;CON;1.5.2;10;M;http://127.0.0.1:1/b", "2026;CON;1.5.2;9;M;http://127.0.0.1:1/c");
                mainForm.VerificaHRProductosApp();
                Assert.Equal(new[] { "2026: HR-Contabilidad | Version disponible: 1.5.2 s10" }, Avisos());
                // Versions compare part by part: 1.10.0 beats 1.9.0.
                ambiente.EscribirVersiones("2026;CON;1.10.0;1;M;http://127.0.0.1:1/b", "2026;CON;1.9.0;1;M;http://127.0.0.1:1/c");
                mainForm.VerificaHRProductosApp();
                Assert.Equal(new[] { "2026: HR-Contabilidad | Version disponible: 1.10.0 s1" }, Avisos());

                ambiente.EscribirVersiones("2026;REN;3.1.4;1;M;http://127.0.0.1:1/a");
                mainForm.VerificaHRProductosApp();
                // With nothing newer the panel empties and the message changes, so old notices are
                // not kept.
                Assert.Empty(Control<Panel>("panelHRProductos").Controls);
                Assert.Equal("sin actualizaciones disponibles por ahora", Control<LinkLabel>("linkLabelMensajeHRProductos").Text);
            });
        }

        [Fact]
        public void NewerAppRowIsDownloadedUnzippedAndCopiedOverTheApp()
        {
            string app = Util.RutaInstalacionHRActualizaciones + "\\HRActualizaciones.exe";
            File.Copy("HRActualizaciones.exe", app, true); //version 1.2
            // These bytes are unlike the real exe, so the last compare proves the copy took place.
            byte[] nuevaApp = Encoding.ASCII.GetBytes("HRActualizaciones 1.3");
            string url = AmbienteHR.ServirPaquete("2026_ACT_1.3.zip", ("HRActualizaciones.exe", nuevaApp));
            string appEnEjecucion = ambiente.Base + "/abierta/HRActualizaciones.exe"; //an HRActualizaciones that runs until closed
            // Same name as the app, file version 1.2.0.0. It sleeps two minutes so it is still
            // open when the update must close it.
            AmbienteHR.CrearExe(appEnEjecucion, "1.2.0.0", "System.Threading.Thread.Sleep(120000);");
            ConMainForm(() =>
            {
                // Only 1.2, the version already there, so nothing is offered.
                ambiente.EscribirVersiones("2026;ACT;1.2;1;A;" + url);
                mainForm.VerificaHRActualizacionesApp();
                Assert.Equal("Aún no hay actualizaciones disponibles.", Control<Label>("labelHRActualizacionesDesc").Text);

                Assert.True(Util.CierraAppExterna("HRActualizaciones.exe")); //none running: goes on
                Process appAbierta = Process.Start("mono", appEnEjecucion);
                // Until the process shows by name, the close step would find nothing to close.
                AmbienteHR.Esperar(() => Util.EstaAppExternaAbierta("HRActualizaciones"));
                ambiente.EscribirVersiones("2026;ACT;1.2;1;A;" + url, "2026;ACT;1.3;1;A;" + url);
                mainForm.VerificaHRActualizacionesApp();
                Assert.Equal("La versión: 1.3 está ahora disponible.", Control<Label>("labelHRActualizacionesDesc").Text);

                // Download, unzip and copy go on after the call returns; the label text is the
                // sign they ended.
                AmbienteHR.Esperar(() => Control<Label>("labelHRActualizacionesDesc").Text == "Aplicativo actualizado versión: 1.3");
                Assert.True(appAbierta.HasExited, "the running HRActualizaciones was not closed");
                Assert.Equal(nuevaApp, File.ReadAllBytes(app));
                // The zip and its unpack folder are removed once copied.
                Assert.False(File.Exists(carpetaApp + "2026_ACT_1.3.zip"));
                Assert.False(Directory.Exists(carpetaApp + "2026_ACT_1.3"));
            });
        }

        [Fact]
        public void FailedAppDownloadIsNotCopiedOverTheApp()
        {
            string app = Util.RutaInstalacionHRActualizaciones + "\\HRActualizaciones.exe";
            File.Copy("HRActualizaciones.exe", app, true); //version 1.2
            ConMainForm(() =>
            {
                ambiente.EscribirVersiones("2026;ACT;1.9;1;A;http://127.0.0.1:1/paquetes", "2026;ACT;1.10;1;A;http://127.0.0.1:1/paquetes");
                File.WriteAllBytes(carpetaApp + "2026_ACT_1.10.zip", new byte[0]); //what a failed download leaves
                // Handing an empty zip to DescargaCompletada must leave the app bytes untouched.
                mainForm.DescargaCompletada(carpetaApp + "2026_ACT_1.10.zip", carpetaApp + "2026_ACT_1.10");

                mainForm.VerificaHRActualizacionesApp();
                // 1.10 is still offered, picked over 1.9, since the failed download did not count
                // as done.
                Assert.Equal("La versión: 1.10 está ahora disponible.", Control<Label>("labelHRActualizacionesDesc").Text);
                Assert.Equal(File.ReadAllBytes("HRActualizaciones.exe"), File.ReadAllBytes(app));
            });
        }

        [Fact]
        public void NullFieldsInTheLocalTablesDoNotCutTheCatalogueOrTheInstalledModules()
        {
            // Kept so finally can put the size back.
            long tamanioRenta = accessDal.ObtenerArchivoLocal(2026, "REN").Single().Tamanio;
            Ejecutar("update HRProductos set HRActivo = null where HRNombreCorto = 'CON'");
            Ejecutar("update HRArchivosLocal set HRTamanio = null where HRAnio = 2026 and HRNombreCorto = 'REN'");
            try
            {
                ConMainForm(() =>
                {
                    // A product with null HRActivo must not drop out, so both lists stay equal.
                    Assert.Equal(mainForm.ObtenerTxtProductosCatalogo().Select(o => o.NombreCorto), mainForm.productosFullCatalogo.Select(o => o.NombreCorto));
                    mainForm.VerificaHRProductosApp();
                    // REN with a null size still counts as installed at 3.1.4, so no notice.
                    Assert.Empty(Avisos());
                });
                // The same checks through the business layer, without a form.
                var mainBLL = new CL.CyvaVio.Bussiness.MainBLL();
                Assert.Equal(mainBLL.ObtenerTxtProductosCatalogo().Select(o => o.NombreCorto), mainBLL.productosFullCatalogo.Select(o => o.NombreCorto));
                Assert.NotNull(mainBLL.ObtenerArchivoLocal(2026, "REN"));
            }
            finally
            {
                Ejecutar("update HRProductos set HRActivo = True where HRNombreCorto = 'CON'");
                Ejecutar("update HRArchivosLocal set HRTamanio = " + tamanioRenta + " where HRAnio = 2026 and HRNombreCorto = 'REN'");
            }
        }

        [Fact]
        public void RecentDownloadOrInstallBlocksTheSelfUpdate()
        {
            ConMainForm(() =>
            {
                // A fresh state 3 row does not block.
                InsertarWorker(3, DateTime.Now);
                Assert.True(mainForm.PuedeActualizarHRActualizaciones());
                // A state 2 row forty minutes old does not block.
                InsertarWorker(2, DateTime.Now.AddMinutes(-40));
                Assert.True(mainForm.PuedeActualizarHRActualizaciones());
                // A state 5 row five minutes old does.
                InsertarWorker(5, DateTime.Now.AddMinutes(-5));
                Assert.False(mainForm.PuedeActualizarHRActualizaciones());
                Util.RutaInstalacionHR = ambiente.Base + "/sinbase\\"; //the local database can't be read: no telling that nothing is busy
                Assert.False(mainForm.PuedeActualizarHRActualizaciones());
                Util.RutaInstalacionHR = ambiente.RutaHR;
            });
            // Outside the form, so the rows just added cannot block the self-update in later
            // tests.
            BorrarWorkersOcupados();
        }
    }
}
