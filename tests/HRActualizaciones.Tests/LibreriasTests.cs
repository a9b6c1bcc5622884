using CL.CyvaVio.Bussiness;
using CL.CyvaVio.Data;
using CL.CyvaVio.Entity;
using System;
using System.IO;
using System.Linq;
using Xunit;
using ModuloEstado = CL.CyvaVio.Util.Util.Enumeraciones.ModuloEstado;
using Util = CL.CyvaVio.Util.Util;

namespace HRActualizaciones.Tests
{
    [Collection("HR")]
    public class LibreriasTests
    {
        private readonly AmbienteHR ambiente;
        private readonly AccessDal accessDal = new AccessDal();

        public LibreriasTests(AmbienteHR ambiente)
        {
            this.ambiente = ambiente;
            // Other tests point the static path elsewhere, so each test starts from the real one.
            Util.RutaInstalacionHR = ambiente.RutaHR;
            ambiente.EscribirVersiones("2026;REN;3.1.4;1;M;http://127.0.0.1:1/paquetes/2026_REN_3.1.4.zip");
        }

        [Fact]
        public void LocalDatabaseIsMadeAtStartAndSeededByTheBusinessLayer()
        {
            // The tables must exist before this test builds its MainBLL.
            foreach (string tabla in new[] { "HRProductos", "HRPlusEnterprise", "HRArchivosLocal", "HRWorkerTask" })
                Assert.True(accessDal.TablaExiste("HRACTUALIZACIONES", tabla), tabla);

            var mainBLL = new MainBLL();

            var productos = accessDal.ObtenerProducto("HRACTUALIZACIONES");
            // 11 products, of which only the two network ones have ProductoRed set.
            Assert.Equal(11, productos.Count);
            Assert.Equal(new[] { "RAB-RED", "RAD-RED" }, productos.Where(o => o.ProductoRed).Select(o => o.NombreCorto));
            // One PlusEnterprise row per year, Range(2018, 9) being 2018 to 2026, all of type P.
            Assert.Equal(Enumerable.Range(2018, 9), accessDal.ObtenerPlusEnterprise("HRACTUALIZACIONES").Select(o => o.HRAnio));
            Assert.All(accessDal.ObtenerPlusEnterprise("HRACTUALIZACIONES"), o => Assert.Equal("P", o.HRTipo));
            ArchivoLocal ren = accessDal.ObtenerArchivoLocal(2026, "REN").Single();
            Assert.Equal("3.1.4", ren.VersionHomologada);
            Assert.True(ren.Activo);
            // REN is seeded as installed: state 6, version 3.1.4, download 1.
            Assert.Contains(accessDal.ObtenerWorker(2026, "REN"), o => o.EstadoWorker == 6 && o.VersionInstalada == "3.1.4" && o.NroDescarga == 1);
            Assert.Equal(Enumerable.Range(2018, 9), mainBLL.aniosRangoCompletoList);
        }

        [Fact]
        public void ModuleStateAndVersionsComeFromVersionesAgainstInstalledFilesAndWorkers()
        {
            // A 2027 row in versiones stretches the year range to 2027.
            ambiente.EscribirVersiones("2026;REN;3.2.1;2;M;http://127.0.0.1:1/a", "2026;CON;1.5.2;1;M;http://127.0.0.1:1/b", "2027;CON;1.6.1;1;M;http://127.0.0.1:1/c");
            var mainBLL = new MainBLL();

            Assert.Equal(2027, mainBLL.aniosRangoCompletoList.Last());
            // REN's 3.2.1 s2 is newer than the installed 3.1.4, so the update is pending; CON has
            // no installed file.
            Assert.Equal((short)ModuloEstado.ActualizacionPendiente, mainBLL.ObtenerProductoEstado(2026, "HR-Renta", false));
            Assert.Equal((short)ModuloEstado.NoInstalado, mainBLL.ObtenerProductoEstado(2026, "HR-Contabilidad", false));
            Assert.Equal("No Instalado", mainBLL.ObtenerEstadoDescripcion(2026, "HR-Contabilidad", false));
            mainBLL.ObtenerVersion(2026, "REN", false, out string instalada, out string disponible);
            Assert.Equal("Version instalada: 3.1.4 s1", instalada);
            Assert.Equal("Version disponible: 3.2.1 s2", disponible);
            mainBLL.ObtenerVersion(2026, "CON", false, out instalada, out disponible);
            // Two spaces come before "-.-" when nothing is installed.
            Assert.Equal("Version instalada:  -.-", instalada);
            Assert.Equal("Version disponible: 1.5.2 s1", disponible);

            ambiente.EscribirVersiones("2026;REN;3.1.4;1;M;http://127.0.0.1:1/a");
            // The same version as installed gives Instalado.
            Assert.Equal((short)ModuloEstado.Instalado, new MainBLL().ObtenerProductoEstado(2026, "HR-Renta", false));

            ambiente.EscribirVersiones("2026;CON;1.9.0;1;M;http://127.0.0.1:1/a", "2026;CON;1.10.0;1;M;http://127.0.0.1:1/b");
            new MainBLL().ObtenerVersion(2026, "CON", false, out instalada, out disponible);
            // 1.10.0 wins over 1.9.0, compared part by part.
            Assert.Equal("Version disponible: 1.10.0 s1", disponible);
        }

        [Fact]
        public void CompareVersionStringsOrdersVersions()
        {
            Assert.Equal(-1, Util.CompareVersionStrings("1.2", "1.3"));
            // A missing part counts lower, so 1.2.1 is above 1.2.
            Assert.Equal(1, Util.CompareVersionStrings("1.2.1", "1.2"));
            Assert.Equal(-1, Util.CompareVersionStrings("1.2", "1.2.1"));
            // Parts compare as numbers: leading zeros are ignored and 10 is above 9.
            Assert.Equal(0, Util.CompareVersionStrings("01.2", "1.2"));
            Assert.Equal(1, Util.CompareVersionStrings("1.10", "1.9"));
        }

        [Fact]
        public void HRExesAreListedWithoutVshostAndWithTheirFileVersion()
        {
            string carpeta = ambiente.Base + "/exes/";
            AmbienteHR.CrearExe(carpeta + "HRCON26.exe", "1.5.2.3", "", "1.5.2.9");
            // The vshost copy must be left out, or Single fails.
            AmbienteHR.CrearExe(carpeta + "HRCON26.vshost.exe", "1.5.2.3");

            ArchivoLocal archivo = Util.ObtenerHRArchivosExe(carpeta, "HRCON26", false).Single();
            Assert.Equal("HRCON26.exe", archivo.NombreTecnico);
            Assert.Equal("1.5.2.3", archivo.VersionHomologada);
        }

        [Fact]
        public void TraeRutaInstalacionReadsTheHRInstallationFileOrFallsBackToTemp()
        {
            // The installation file is shared, so its text is put back in finally.
            string ini = File.ReadAllText(AmbienteHR.ArchivoIni);
            try
            {
                Assert.Equal(ambiente.RutaHR, Util.TraeRutaInstalacion());
                Assert.True(Util.ExisteAmbienteLocalInstalado());

                File.WriteAllText(AmbienteHR.ArchivoIni, "[Key]\r\nKey1=" + ambiente.Base + "\r\n");
                // Key1 is the base folder; the result is the HR folder under it, with a trailing
                // separator.
                Assert.Equal(ambiente.Base + "\\HR\\", Util.TraeRutaInstalacion());

                File.Delete(AmbienteHR.ArchivoIni);
                Assert.False(Util.ExisteAmbienteLocalInstalado());
                // Without the file, the result falls back to HRACTUALIZACIONESTemp under the temp
                // folder, which is created.
                Assert.Equal(Path.GetTempPath() + "HRACTUALIZACIONESTemp\\", Util.TraeRutaInstalacion());
                Assert.True(Directory.Exists(Path.GetTempPath() + "HRACTUALIZACIONESTemp"));
            }
            finally
            {
                File.WriteAllText(AmbienteHR.ArchivoIni, ini);
            }
        }

        [Fact]
        public void DataLayerFailsSoftlyWithoutDatabaseAndTellsEmptyOrMissingTables()
        {
            string carpeta = ambiente.Base + "/vacio\\";
            // The BD folder exists but holds no database.
            Directory.CreateDirectory(ambiente.Base + "/vacio/HRACTUALIZACIONES/BD");
            try
            {
                Util.RutaInstalacionHR = carpeta;
                accessDal.OpenBaseDatos("HRACTUALIZACIONES", out ADODB.Connection conexion);
                // Without a database, reads give empty results and writes return false instead of
                // throwing.
                Assert.Equal("Fail", accessDal.estadoDB);
                Assert.Empty(accessDal.ObtenerProducto("HRACTUALIZACIONES"));
                Assert.False(accessDal.InsertarWorker("HRACTUALIZACIONES", new WorkerTask { Anio = "2026", NombreCorto = "REN" }));
                Assert.False(accessDal.TablaExiste("HRACTUALIZACIONES", "HRWorkerTask"));

                // Create calls return true only the first time.
                Assert.True(accessDal.CrearBaseDatos("HRACTUALIZACIONES"));
                Assert.False(accessDal.CrearBaseDatos("HRACTUALIZACIONES"));
                Assert.True(accessDal.CreaTablaAmbienteLocal("HRACTUALIZACIONES", "HRWorkerTask"));
                Assert.False(accessDal.CreaTablaAmbienteLocal("HRACTUALIZACIONES", "HRWorkerTask"));
                Assert.True(accessDal.TablaVacia("HRACTUALIZACIONES", "HRWorkerTask"));
                Assert.False(accessDal.TablaExiste("HRACTUALIZACIONES", "HRNoExiste"));

                Assert.True(accessDal.InsertarWorker("HRACTUALIZACIONES", new WorkerTask { Anio = "2026", NombreCorto = "REN", EstadoWorker = 1, FechaOperacion = "10-12-2026 10:00:00" }));
                Assert.False(accessDal.TablaVacia("HRACTUALIZACIONES", "HRWorkerTask"));
                WorkerTask worker = accessDal.ObtenerWorker(2026, "REN").Single();
                // The first row gets Id 1, and an unset download number reads back as 0.
                Assert.Equal(1, worker.Id);
                Assert.Equal(0, worker.NroDescarga);
            }
            finally
            {
                Util.RutaInstalacionHR = ambiente.RutaHR;
            }
        }
    }
}
