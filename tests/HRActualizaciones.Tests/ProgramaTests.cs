using CL.CyvaVio.Data;
using CL.CyvaVio.Entity;
using CL.CyvaVio.Win;
using CL.CyvaVio.Win.TR_worker.Workers;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Util = CL.CyvaVio.Util.Util;

namespace HRActualizaciones.Tests
{
    /// <summary>HRActualizaciones: FormMain and TR_Worker_Main as Program joins them.</summary>
    [Collection("HR")]
    public class ProgramaTests
    {
        private readonly AmbienteHR ambiente;
        private readonly AccessDal accessDal = new AccessDal();
        private FormMain formMain;

        public ProgramaTests(AmbienteHR ambiente)
        {
            this.ambiente = ambiente;
            Util.RutaInstalacionHR = ambiente.RutaHR;
            // The worker pool is static and would carry workers over from earlier tests.
            Util.WorkerParams.WorkerPool.Clear();
            ambiente.EscribirVersiones("2026;REN;3.1.4;1;M;http://127.0.0.1:1/paquetes/2026_REN_3.1.4.zip");
        }

        /// <summary>FormMain started and shown, then the body, on a window thread.</summary>
        private void ConFormMain(Action cuerpo)
        {
            AmbienteHR.EnHiloVentanas(() =>
            {
                using (formMain = new FormMain())
                {
                    // The form is shown and pumped once so the load handlers build the accordion
                    // before the body looks for its controls.
                    formMain.Show();
                    Application.DoEvents();
                    cuerpo();
                }
            });
        }

        private T Control<T>(string nombre) where T : Control
        {
            return (T)formMain.Controls.Find(nombre, true).Single();
        }

        private DataGridViewRow FilaModulo(int anio, string nombreCorto)
        {
            // Equals is called on the name so a row with an empty first cell does not throw.
            return Control<DataGridView>("dgvHRmodulo_" + anio).Rows.Cast<DataGridViewRow>().Single(o => nombreCorto.Equals(o.Cells[0].Value));
        }

        private void BorrarWorkers(string nombreCorto)
        {
            accessDal.BorrarWorker("HRACTUALIZACIONES", new WorkerTask { Anio = "2026", NombreCorto = nombreCorto });
        }

        [Fact]
        public void StartShowsOneAccordionRowPerYearWithItsModules()
        {
            ConFormMain(() =>
            {
                Assert.NotEmpty(accessDal.ObtenerProducto("HRACTUALIZACIONES"));
                for (int anio = 2018; anio <= 2026; anio++)
                {
                    // The header names carry a space after the underscore.
                    Assert.Equal("HR " + anio, Control<Label>("lblHeader_ " + anio).Text);
                    Assert.Equal("No Licenciado", Control<Label>("lblAnioLicenciaEstado_" + anio).Text);
                    // Only the newest year starts open at 500; the others are folded to 20.
                    Assert.Equal(anio == 2026 ? 500 : 20, Control<Label>("lblHeader_ " + anio).Parent.Height);
                }
                Assert.Equal(ambiente.RutaHR, Control<Label>("labelRutaInstalacion").Text);

                DataGridViewRow renta = FilaModulo(2026, "REN");
                Assert.Equal("Instalado", renta.Cells[2].Value);
                Assert.Equal(System.Drawing.Color.LightGreen, renta.Cells[2].Style.BackColor);
                Assert.Equal("Comprobar", FilaModulo(2026, "CON").Cells[4].Value);
                Assert.Equal("No Instalado", FilaModulo(2026, "CON").Cells[2].Value);
                // The version text sits in column 4 of the row after the module row.
                Assert.StartsWith("Version instalada: 3.1.4", (string)Control<DataGridView>("dgvHRmodulo_2026").Rows[renta.Index + 1].Cells[4].Value);
            });
        }

        [Fact]
        public void AccordionHeaderClickOpensThatYearAndClosesTheOthers()
        {
            ConFormMain(() =>
            {
                Label cabecera = Control<Label>("lblHeader_ 2020");
                // The handler is private and found by name, so renaming it breaks this test.
                typeof(FormMain).GetMethod("AccordionHeader_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(formMain, new object[] { cabecera, EventArgs.Empty });

                Assert.Equal(500, cabecera.Parent.Height);
                Assert.True(Control<DataGridView>("dgvHRmodulo_2020").Visible);
                Assert.False(Control<DataGridView>("dgvHRmodulo_2026").Visible);
                Assert.Equal(20, Control<Label>("lblHeader_ 2026").Parent.Height);
            });
        }

        [Fact]
        public void ModuleCheckDownloadsTheNewerMasterAndOffersInstall()
        {
            ConFormMain(() =>
            {
                // Earlier CON rows would change which states this run writes.
                BorrarWorkers("CON");
                string url = AmbienteHR.ServirPaquete("2026_CON_1.5.2.zip", ("HR2026.exe", new byte[] { 1 }), ("LEEME.txt", new byte[] { 2 }));
                // The older 1.5.1 row has a URL that is never served, so only picking 1.5.2 can
                // succeed.
                ambiente.EscribirVersiones("2026;CON;1.5.2;1;M;" + url, "2026;CON;1.5.1;1;M;http://127.0.0.1:1/viejo.zip");

                new TR_Worker_Main().TR_Worker_Comprobando(2026, "CON", false);

                AmbienteHR.Esperar(() => "Instalar".Equals(FilaModulo(2026, "CON").Cells[4].Value));
                // The first three rows go through states 1, 2 and 3 in that order; state 3 holds
                // the version offered.
                Assert.Equal(new int?[] { 1, 2, 3 }, accessDal.ObtenerWorker(2026, "CON").Select(o => o.EstadoWorker).Take(3));
                Assert.Equal("1.5.2", accessDal.ObtenerWorker(2026, "CON").Single(o => o.EstadoWorker == 3).VersionDisponible);
                // It is unpacked under INSTALLERS in a folder named year_short_version.
                Assert.True(File.Exists(ambiente.RutaHR + "HRACTUALIZACIONES\\INSTALLERS\\2026_CON_1.5.2\\HR2026.exe"));
            });
        }

        [Fact]
        public void ModuleCheckReportsAFailedDownloadOrUnpackAsAnError()
        {
            ConFormMain(() =>
            {
                BorrarWorkers("CON");
                // No ServirPaquete call serves this package, so the download ends in state 4 and
                // an error message.
                ambiente.EscribirVersiones("2026;CON;1.5.3;1;M;http://127.0.0.1:1/paquetes/2026_CON_1.5.3.zip");
                // Messages are shared, so only those after this count are matched.
                int vistos = AmbienteHR.Mensajes.Count;
                new TR_Worker_Main().TR_Worker_Comprobando(2026, "CON", false);
                AmbienteHR.Esperar(() => AmbienteHR.Mensajes.Skip(vistos).Any(o => o.StartsWith("Error en proceso [Descargando] producto: HR-Contabilidad")));
                Assert.Equal(4, accessDal.ObtenerWorker(2026, "CON").Last().EstadoWorker);

                //the same version again with a newer download number unpacks where the first one was unpacked
                string url = AmbienteHR.ServirPaquete("2026_CON_1.5.4.zip", ("HR2026.exe", new byte[] { 1 }));
                ambiente.EscribirVersiones("2026;CON;1.5.4;1;M;" + url);
                new TR_Worker_Main().TR_Worker_Comprobando(2026, "CON", false);
                AmbienteHR.Esperar(() => accessDal.ObtenerWorker(2026, "CON").Any(o => o.EstadoWorker == 5 && o.VersionDisponible == "1.5.4")); //downloaded, offered to install
                // Same version with new contents and download number 2.
                url = AmbienteHR.ServirPaquete("2026_CON_1.5.4.zip", ("HR2026.exe", new byte[] { 2 }));
                ambiente.EscribirVersiones("2026;CON;1.5.4;2;M;" + url);
                vistos = AmbienteHR.Mensajes.Count;
                new TR_Worker_Main().TR_Worker_Comprobando(2026, "CON", false);
                AmbienteHR.Esperar(() => AmbienteHR.Mensajes.Skip(vistos).Any(o => o.StartsWith("Error en proceso archivo [Descargado] producto: HR-Contabilidad")));
                Assert.Equal(4, accessDal.ObtenerWorker(2026, "CON").Last().EstadoWorker);
                // After this error no 1.5.4 unpack folder is left.
                Assert.False(Directory.Exists(ambiente.RutaHR + "HRACTUALIZACIONES\\INSTALLERS\\2026_CON_1.5.4"));
            });
        }

        [Fact]
        public void InstallerExitRescansAndRecordsTheInstalledVersion()
        {
            ConFormMain(() =>
            {
                BorrarWorkers("ACF");
                // A downloaded ACF 2.0.3 in state 3, plus an exe with that file version as the
                // installer would leave it.
                accessDal.InsertarWorker("HRACTUALIZACIONES", new WorkerTask { Anio = "2026", NombreCorto = "ACF", VersionDisponible = "2.0.3", NroDescarga = 4, TipoActualizacion = "M", EstadoWorker = 3, FechaOperacion = DateTime.Now.ToString("dd/MM/yyy HH:mm:ss") });
                AmbienteHR.CrearExe(ambiente.RutaHR + "HRACF26.exe", "2.0.3.0");
                // Never started: only its StartInfo is passed, with arguments laid out as a
                // versiones row without the URL.
                var instalador = new Process { StartInfo = { FileName = ambiente.RutaHR + "HRACTUALIZACIONES\\INSTALLERS\\2026_ACF_2.0.3\\HR2026.exe", Arguments = "2026;ACF;2.0.3;4;M" } };

                // Called directly in place of a real installer exiting.
                formMain.AppExternaCerrada_Event(instalador, EventArgs.Empty);

                // The rescan records state 6 with the same download number, 4.
                Assert.Contains(accessDal.ObtenerWorker(2026, "ACF"), o => o.EstadoWorker == 6 && o.NroDescarga == 4);
                Assert.Equal("Instalado", FilaModulo(2026, "ACF").Cells[2].Value);
                Assert.Equal("2.0.3", accessDal.ObtenerWorker(2026, "ACF").Last(o => o.EstadoWorker == 6).VersionInstalada);
                Assert.Equal("2.0.3", accessDal.ObtenerArchivoLocal(2026, "ACF").Single().VersionHomologada);
            });
        }

        [Fact]
        public void UnlicensedYearKeepsCheckUpdateAndPlusEnterpriseShut()
        {
            ConFormMain(() =>
            {
                // 2026 is not licensed, so check and Plus Enterprise stay off and the licence link
                // shows; the licence message shows on 2025 but not on 2026.
                Assert.False(Control<Button>("btnCheckActualizaciones_2026").Enabled);
                Assert.False(Control<ComboBox>("cmbHRPlusEnterprise_2026").Enabled);
                Assert.True(Control<LinkLabel>("lnkAbrirAppLicencia_2026").Visible);
                Assert.False(Control<Label>("lblLicenciaMsg_2026").Visible);
                Assert.True(Control<Label>("lblLicenciaMsg_2025").Visible);

                DataGridViewRow renta = FilaModulo(2026, "REN");
                // On an unlicensed year the action cell becomes empty text, not a button.
                formMain.SetearBotonAccionFormato("2026", "REN", 2);
                Assert.IsType<DataGridViewTextBoxCell>(renta.Cells[4]);
                Assert.Equal("", renta.Cells[4].Value);
                Assert.Equal("", formMain.ObtenerDescBotonAccion(3, 2026, "REN", false));
            });
        }

        [Fact]
        public void NetworkModuleDownloadsToInstaRed()
        {
            ConFormMain(() =>
            {
                MethodInfo descargar = typeof(FormMain).GetMethod("btnRedDescargar_Click", BindingFlags.NonPublic | BindingFlags.Instance);
                File.Delete(ambiente.Docs + "versiones.csv"); //not fetched: the button says so and comes back
                int vistos = AmbienteHR.Mensajes.Count;
                descargar.Invoke(formMain, new object[] { null, EventArgs.Empty });
                Assert.True(Control<Button>("btnRedDescargar").Enabled);
                Assert.Contains("No existe archivo disponible para descarga, intente mas tarde!", AmbienteHR.Mensajes.Skip(vistos));

                string url = AmbienteHR.ServirPaquete("2026_RAD-RED_2.0.1.zip", ("HRRADRED26.exe", new byte[] { 3 }));
                ambiente.EscribirVersiones("2026;RAD-RED;2.0.1;1;M;" + url);
                var trWorker = new TR_Worker_Main();
                // Laid out as a versiones row, with an empty download number and one more field at
                // the end.
                object[] parametros = { null, "2026;RAD-RED;2.0.1;;M;" + url + ";True" };

                // The file lands under INSTALLERS\INSTARED.
                trWorker.DescargarDesdeURL(trWorker.carpetaInstaladoresInstaRed, parametros, true);

                string descargado = ambiente.RutaHR + "HRACTUALIZACIONES\\INSTALLERS\\INSTARED\\2026_RAD-RED_2.0.1.zip";
                // A failed download leaves an empty file, so a non-empty one is awaited.
                AmbienteHR.Esperar(() => File.Exists(descargado) && new FileInfo(descargado).Length > 0);

                vistos = AmbienteHR.Mensajes.Count;
                // No package is served at this URL, so the error message is expected.
                trWorker.DescargarDesdeURL(trWorker.carpetaInstaladoresInstaRed, new object[] { null, "2026;RAD-RED;2.0.2;;M;http://127.0.0.1:1/paquetes;True" }, true);
                AmbienteHR.Esperar(() => AmbienteHR.Mensajes.Skip(vistos).Contains("Error en la descarga, porfavor itente mas tarde!"));

                url = AmbienteHR.ServirPaquete("2026_RAD-RED_2.0.10.zip", ("HRRADRED26.exe", new byte[] { 4 }));
                // The button takes the newer 2.0.10, not 2.0.9, whose package is never served.
                ambiente.EscribirVersiones("2026;RAD-RED;2.0.9;1;M;http://127.0.0.1:1/paquetes/2026_RAD-RED_2.0.9.zip", "2026;RAD-RED;2.0.10;1;M;" + url);
                Control<ComboBox>("cmbRedAnio").SelectedItem = 2026;
                Control<ComboBox>("cmbRedProductos").SelectedValue = "RAD-RED";
                descargar.Invoke(formMain, new object[] { null, EventArgs.Empty });
                // "2026_RAD-RED_2.0.1.zip" becomes "2026_RAD-RED_2.0.10.zip"; the text holds
                // "2.0.1" only once.
                descargado = descargado.Replace("2.0.1", "2.0.10");
                AmbienteHR.Esperar(() => File.Exists(descargado) && new FileInfo(descargado).Length > 0);
            });
        }

        [Fact]
        public void AutomaticCycleRecordsTheHourAndAnnouncesDownloadedUpdates()
        {
            ConFormMain(() =>
            {
                BorrarWorkers("REM");
                AmbienteHR.CrearExe(ambiente.RutaHR + "HRREM26.exe", "2.0.1.0");
                string fecha = DateTime.Now.ToString("dd/MM/yyy HH:mm:ss");
                // REM is installed at 2.0.1 (state 6) with 2.1.0 downloaded (state 3), which
                // versiones also lists.
                accessDal.InsertarWorker("HRACTUALIZACIONES", new WorkerTask { Anio = "2026", NombreCorto = "REM", VersionInstalada = "2.0.1", NroDescarga = 1, TipoActualizacion = "M", EstadoWorker = 6, FechaOperacion = fecha });
                accessDal.InsertarWorker("HRACTUALIZACIONES", new WorkerTask { Anio = "2026", NombreCorto = "REM", VersionDisponible = "2.1.0", NroDescarga = 1, TipoActualizacion = "M", EstadoWorker = 3, FechaOperacion = fecha });
                ambiente.EscribirVersiones("2026;REN;3.1.4;1;M;http://127.0.0.1:1/a", "2026;REM;2.1.0;1;M;http://127.0.0.1:1/b");

                // One automatic cycle, run directly on the form.
                Program.ActualizacionAutomatica(formMain);

                // The label shows the time to the minute, in the worker date pattern without
                // seconds.
                Assert.Equal(DateTime.Now.ToString("dd/MM/yyy HH:mm"), Control<Label>("lblHoraActualizacionAutomatica").Text);
                // notifyIcon is private, so it is read by reflection.
                var notifyIcon = (NotifyIcon)typeof(FormMain).GetField("notifyIcon", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(formMain);
                Assert.Equal("Existen actualizaciones disponibles para sus productos HR", notifyIcon.BalloonTipText);
                // The REM row ends in state 5, downloaded and offered to install.
                AmbienteHR.Esperar(() => accessDal.ObtenerWorker(2026, "REM").Last().EstadoWorker == 5);
            });
        }
    }
}
