/*
 * Business layer for a local update manager that works out, year by year, which products are
 * installed, which have pending updates and which versions are on offer. The constructor builds
 * the year range, loads the active product catalog (database first, embedded resource list as
 * fallback), seeds the local tables, and then builds the per-year product list. All of that reads
 * shared state: the year range, the catalog and the per-year PlusEnterprise rows. State checks
 * compare the newest installed worker record against either the rows of versiones.csv or the
 * newest available worker record. Local file rows are re-queried through a fresh AccessDal on each
 * lookup.
 */
using CL.CyvaVio.Data;
using CL.CyvaVio.Entity;
using CL.CyvaVio.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CL.CyvaVio.Bussiness
{
    /// <summary>
    /// Holds the year range and the catalog lists built once in the constructor; later calls read
    /// these fields rather than reloading them.
    /// </summary>
    public class MainBLL
    {
        AccessDal accessDal;
        public List<Producto> productosGlparPorAnio;
        public List<Producto> productosFullCatalogo;
        public List<Producto> productosAnioCatalogo;
        public List<Producto> productosInstaRed;
        public List<int> aniosRangoCompletoList;

        public MainBLL()
        {
            this.accessDal = new AccessDal();
            // The year range is built first because catalog seeding, the per-year product list and
            // the file table scan all iterate it.
            this.aniosRangoCompletoList = this.ObtenerRangoCompletoAnios();
            // This runs before the seeding step, so on a first run with an empty HRProductos table
            // the catalog comes from the embedded resource list instead.
            this.productosFullCatalogo = this.ObtenerProductoFullCatalogo();
            this.productosGlparPorAnio = this.accessDal.ObtenerGlparHRProdCli_ProductosAnio();
            // Must precede the per-year list. ObtenerProductosPorAnio dereferences the
            // PlusEnterprise row of every year, and this step rebuilds those rows whenever their
            // count differs from the year range.
            this.EstableceValoresInicialAmbienteLocal();
            this.productosAnioCatalogo = this.ObtenerProductosPorAnio();
            // Network products are kept apart here; the per-year list below includes only
            // non-network products.
            this.productosInstaRed = this.productosFullCatalogo.Where(o => o.ProductoRed).ToList();
        }

        /// <summary>
        /// Builds one Producto copy per (year, product) with Anio set to the year and Estado
        /// computed. Products other than the RAB/RAD pair are always included. RAB is included up
        /// to 2020, and from 2021 only when a local file row with its short name exists. RAD is
        /// included only from 2021, and only when no RAB file row exists. For example, in 2022 with
        /// a RAB row present, RAB is listed and RAD left out; without that row, RAD is listed
        /// instead. RAD before 2021 matches no branch and is skipped.
        /// </summary>
        public List<Producto> ObtenerProductosPorAnio()
        {
            List<Producto> productos = new List<Producto>();
            foreach (var itemAnio in aniosRangoCompletoList)
            {
                List<Producto> productosCatalogo = null;
                // The licensed flag is read once per year and passed to every state calculation
                // for that year.
                bool anioLicenciado = this.ObtenerEstadoLicenciado(itemAnio);
                // ObtenerPlusEnterprise returns null when the year has no row; the HRTipo read
                // below needs a row for every year in the range.
                PlusEnterprise plusEnterprise = this.ObtenerPlusEnterprise(itemAnio);
                string rabNombre = null, radNombre = null;

                // Type "E" drops IdGlpar "2" and uses the "-ENT" short names; any other type drops
                // IdGlpar "7" and uses plain RAB/RAD.
                if (plusEnterprise.HRTipo == "E")
                {
                    productosCatalogo = this.productosFullCatalogo.Where(o => !o.ProductoRed && o.IdGlpar != "2").ToList();
                    rabNombre = "RAB-ENT"; radNombre = "RAD-ENT";
                }
                else
                {
                    productosCatalogo = this.productosFullCatalogo.Where(o => !o.ProductoRed && o.IdGlpar != "7").ToList();
                    rabNombre = "RAB"; radNombre = "RAD";
                }

                foreach (var itemProducto in productosCatalogo)
                {
                    if (itemProducto.NombreCorto != rabNombre && itemProducto.NombreCorto != radNombre)
                    {
                        var productoEstado = this.ObtenerProductoEstado(itemProducto, itemAnio, anioLicenciado);
                        productos.Add(new Producto { Id = itemProducto.Id, IdGlpar = itemProducto.IdGlpar, Anio = itemAnio.ToString(), Descripcion = itemProducto.Descripcion, NombreCorto = itemProducto.NombreCorto, Estado = productoEstado, Activo = itemProducto.Activo });
                    }
                    else if (itemProducto.NombreCorto == rabNombre && itemAnio < 2021)
                    {
                        var productoEstado = this.ObtenerProductoEstado(itemProducto, itemAnio, anioLicenciado);
                        productos.Add(new Producto { Id = itemProducto.Id, IdGlpar = itemProducto.IdGlpar, Anio = itemAnio.ToString(), Descripcion = itemProducto.Descripcion, NombreCorto = itemProducto.NombreCorto, Estado = productoEstado, Activo = itemProducto.Activo });
                    }
                    else if (itemProducto.NombreCorto == rabNombre && itemAnio > 2020)
                    {
                        // From 2021 RAB is shown only if a local file row with the RAB short name
                        // exists for the year.
                        var archivoLocal = this.ObtenerArchivoLocal(itemAnio, itemProducto.NombreCorto);
                        if (archivoLocal != null)
                        {
                            var productoEstado = this.ObtenerProductoEstado(itemProducto, itemAnio, anioLicenciado);
                            productos.Add(new Producto { Id = itemProducto.Id, IdGlpar = itemProducto.IdGlpar, Anio = itemAnio.ToString(), Descripcion = itemProducto.Descripcion, NombreCorto = itemProducto.NombreCorto, Estado = productoEstado, Activo = itemProducto.Activo });
                        }
                    }
                    else if (itemProducto.NombreCorto == radNombre && itemAnio > 2020)
                    {
                        // RAD looks up the RAB file row, not its own, so the two are mutually
                        // exclusive for the same year.
                        var archivoLocalRab = this.ObtenerArchivoLocal(itemAnio, rabNombre);
                        if (archivoLocalRab == null)
                        {
                            var productoEstado = this.ObtenerProductoEstado(itemProducto, itemAnio, anioLicenciado);
                            productos.Add(new Producto { Id = itemProducto.Id, IdGlpar = itemProducto.IdGlpar, Anio = itemAnio.ToString(), Descripcion = itemProducto.Descripcion, NombreCorto = itemProducto.NombreCorto, Estado = productoEstado, Activo = itemProducto.Activo });
                        }
                    }
                }
            }

            // Anio always holds a year string set above, so int.Parse cannot fail here. IdGlpar
            // "8" entries are dropped for years up to 2021.
            productos.RemoveAll(o => int.Parse(o.Anio) < 2022 && o.IdGlpar == "8");
            return productos;
        }

        /// <summary>
        /// Maps every year of the range, as a string key, to whether the database lists it as
        /// installed. The keys come from a strictly increasing range, so Add never meets a
        /// duplicate.
        /// </summary>
        public Dictionary<string, bool> ObtenerGlparAniosInstalacion()
        {
            Dictionary<string, bool> instalacionAnio = new Dictionary<string, bool>();
            List<int> aniosInstalados = new AccessDal().ObtenerGlparAniosInstalados();

            foreach (var itemAnio in aniosRangoCompletoList)
            {
                var enabled = aniosInstalados.Contains(itemAnio);
                instalacionAnio.Add(itemAnio.ToString(), enabled);
            }

            return instalacionAnio;
        }

        /// <summary>
        /// The upper bound is the current year, unless versiones.csv exists; then it is the highest
        /// year in its first column, even when lower than the current year. The range starts at
        /// 2018 inclusive: a highest year of 2024 gives 2018 through 2024, seven entries, and a
        /// highest year below 2018 gives an empty list.
        /// </summary>
        public List<int> ObtenerRangoCompletoAnios()
        {
            int hAnio = DateTime.Now.Year;

            string filePath = Util.Util.RutaInstalacionHR + @"HRACTUALIZACIONES\DOCS\versiones.csv";
            if (File.Exists(filePath))
            {
                var versiones = Util.Util.ObtenerArchivoVersiones(filePath, ";");
                // Max throws InvalidOperationException if ObtenerArchivoVersiones yields no rows,
                // and int.Parse throws if a first column is not numeric.
                hAnio = versiones.Select(o => int.Parse(o[0])).Max();
            }

            List<int> aniosResultado = new List<int>();
            for (int itemAnio = 2018; itemAnio <= hAnio; itemAnio++)
            {
                aniosResultado.Add(itemAnio);
            }

            return aniosResultado;
        }

        /// <summary>
        /// Reads the embedded product list from the Data assembly's resources. Records are
        /// separated by ";" and fields by ",".
        /// </summary>
        public List<Producto> ObtenerTxtProductosCatalogo()
        {
            List<Producto> productosCatalogo = new List<Producto>();
            // LoadFrom with a bare file name resolves against the current directory, so the DLL
            // must be reachable from there.
            var assembly = System.Reflection.Assembly.LoadFrom("CL.CyvaVio.Data.dll");
            var resManager = new System.Resources.ResourceManager("CL.CyvaVio.Data.Properties.Resources", assembly);
            var productosDisponibles = resManager.GetString("ProductosDisponiblesPrimeraCarga").Split(";");
            foreach (var item in productosDisponibles)
            {
                var itemArr = item.Split(",");
                // Each record needs seven fields in this order: Id, IdGlpar, description, short
                // name, exe filter, active flag and network flag. A short record throws
                // IndexOutOfRangeException, and a non-numeric Id or non-boolean flag makes Parse
                // throw.
                productosCatalogo.Add(new Producto { Id = int.Parse(itemArr[0]), IdGlpar = itemArr[1], Descripcion = itemArr[2].Trim(), NombreCorto = itemArr[3].Trim(), ExeNombreFiltro = itemArr[4].Trim(), Activo = bool.Parse(itemArr[5]), ProductoRed = bool.Parse(itemArr[6]) });
            }

            return productosCatalogo;
        }

        public List<Producto> ObtenerProductoFullDB()
        {
            return this.accessDal.ObtenerProducto("HRACTUALIZACIONES");
        }

        /// <summary>
        /// Database rows win whenever there is at least one, even if none of them is active; the
        /// resource list is used only when the table is empty. In both cases only active products
        /// are returned.
        /// </summary>
        public List<Producto> ObtenerProductoFullCatalogo()
        {
            var catalogoDb = this.accessDal.ObtenerProducto("HRACTUALIZACIONES");
            if (catalogoDb.Count > 0) return catalogoDb.Where(o => o.Activo).ToList();
            
            return this.ObtenerTxtProductosCatalogo().Where(o => o.Activo).ToList();
        }

        /// <summary>
        /// Matches the year's local file rows by NombreProducto against the product description. No
        /// match gives NoInstalado; a match gives ActualizacionPendiente or Instalado, depending on
        /// VerificarActualizacionesPendiente. The enum value is returned as a short.
        /// </summary>
        public short ObtenerProductoEstado(Producto itemProducto, int itemAnio, bool anioLicenciado)
        {
            var archivoLocal = this.ObtenerArchivoLocal(itemAnio).Where(o => o.NombreProducto == itemProducto.Descripcion).FirstOrDefault();
            Util.Util.Enumeraciones.ModuloEstado retorno;
            if (archivoLocal != null)
            {
                retorno = (this.VerificarActualizacionesPendiente(itemAnio, itemProducto, archivoLocal, anioLicenciado)) ? Util.Util.Enumeraciones.ModuloEstado.ActualizacionPendiente : Util.Util.Enumeraciones.ModuloEstado.Instalado;
            }
            else
            {
                retorno = Util.Util.Enumeraciones.ModuloEstado.NoInstalado;
            }                

            return (short)retorno;
        }

        /// <summary>
        /// Same state rule, but matches by short name. Find returns null for a short name missing
        /// from the active catalog, and VerificarActualizacionesPendiente reads its NombreCorto
        /// whenever a file row matches, so such a name must also be in the catalog.
        /// </summary>
        public short ObtenerProductoEstado_ByNombreCorto(int itemAnio, string productoNombreCorto, bool anioLicenciado)
        {
            short retorno = 0;            
            var itemProducto = this.productosFullCatalogo.Find(o => o.NombreCorto == productoNombreCorto);
            var archivoLocal = this.ObtenerArchivoLocal(itemAnio).Where(o => o.NombreCorto == productoNombreCorto).FirstOrDefault();
            if (archivoLocal != null)
            {
                retorno = (this.VerificarActualizacionesPendiente(itemAnio, itemProducto, archivoLocal, anioLicenciado)) ? (short)Util.Util.Enumeraciones.ModuloEstado.ActualizacionPendiente : (short)Util.Util.Enumeraciones.ModuloEstado.Instalado;
            }
            else
            {
                retorno = (short)Util.Util.Enumeraciones.ModuloEstado.NoInstalado;
            }

            return retorno;
        }

        /// <summary>
        /// Same rule, keyed by description, for both the catalog lookup and the file row.
        /// </summary>
        public short ObtenerProductoEstado(int itemAnio, string productoDescripcion, bool anioLicenciado)
        {
            short retorno = 0;
            var itemProducto = this.productosFullCatalogo.Find(o => o.Descripcion == productoDescripcion);
            var archivoLocal = this.ObtenerArchivoLocal(itemAnio).Where(o => o.NombreProducto==productoDescripcion).FirstOrDefault();
            if (archivoLocal != null)
            {
                retorno = (this.VerificarActualizacionesPendiente(itemAnio, itemProducto, archivoLocal, anioLicenciado)) ? (short)Util.Util.Enumeraciones.ModuloEstado.ActualizacionPendiente : (short)Util.Util.Enumeraciones.ModuloEstado.Instalado;
            }
            else
            {
                retorno = (short)Util.Util.Enumeraciones.ModuloEstado.NoInstalado;
            }

            return retorno;
        }

        public string ObtenerEstadoDescripcion(int itemAnio, string productoDescripcion, bool anioLicenciado)
        {
            var estado = this.ObtenerProductoEstado(itemAnio, productoDescripcion, anioLicenciado);
            // Enum.GetName returns the member name, or null for a value the enum does not define;
            // the two checks below only insert a space for display.
            var descripcion = Enum.GetName(typeof(Util.Util.Enumeraciones.ModuloEstado), estado);
            if (descripcion == "NoInstalado") descripcion = "No Instalado";
            if (descripcion == "NoLicenciado") descripcion = "No Licenciado";

            return descripcion;
        }

        public string ObtenerEstadoDescripcion_ByNombreCorto(int itemAnio, string moduloNombreCorto, bool anioLicenciado)
        {
            short estado = this.ObtenerProductoEstado_ByNombreCorto(itemAnio, moduloNombreCorto, anioLicenciado);
            var descripcion = Enum.GetName(typeof(Util.Util.Enumeraciones.ModuloEstado), estado);
            if (descripcion == "NoInstalado") descripcion = "No Instalado";
            if (descripcion == "NoLicenciado") descripcion = "No Licenciado";

            return descripcion;
        }

        public string ObtenerEstadoDescripcion(short productoEstado)
        {
            var descripcion = Enum.GetName(typeof(Util.Util.Enumeraciones.ModuloEstado), productoEstado);
            if (descripcion == "NoInstalado") descripcion = "No Instalado";
            if (descripcion == "NoLicenciado") descripcion = "No Licenciado";

            return descripcion;
        }

        /// <summary>
        /// Fills two display strings that start as "-.-" placeholders. The installed text needs
        /// both a local file row and an Installed worker. The available text comes from
        /// versiones.csv when it has a row for the year and short name; otherwise it comes from the
        /// last DisponibleParaDescargar worker. For example, a file result of "3.2.1 4" becomes
        /// "Version disponible: 3.2.1 s4".
        /// </summary>
        public void ObtenerVersion(int itemAnio, string moduloNombreCorto, bool anioLicenciado, out string versionInstalada, out string versionDisponible)
        {
            versionInstalada = "Version instalada:  -.-";
            versionDisponible = "Version disponible:  -.-";
            bool repetido = false;
            var archivoLocal = this.ObtenerArchivoLocal(itemAnio, moduloNombreCorto);
            var workers = this.accessDal.ObtenerWorker(itemAnio, moduloNombreCorto);
            // The file result has the form "version download-number", so splitting on a space
            // assumes the version itself has no spaces.
            var verDesdeArchivo = this.TraeVersionDesdeArchivo(itemAnio, moduloNombreCorto, archivoLocal, anioLicenciado);

            if (workers.Count > 0)
            {
                // LastOrDefault takes the last worker in the order AccessDal returns them;
                // VerificarActualizacionesPendiente, by contrast, orders by Id first.
                var workerInstalado = workers.Where(o => o.EstadoWorker == (int)WorkerTask.WorkerEstado.Instalado).LastOrDefault();
                var workerDisponible = workers.Where(o => o.EstadoWorker == (int)WorkerTask.WorkerEstado.DisponibleParaDescargar).LastOrDefault();

                if (archivoLocal != null && workerInstalado != null)
                {
                    versionInstalada = "Version instalada: " + workerInstalado.VersionInstalada + " s" + workerInstalado.NroDescarga;
                }

                if (!string.IsNullOrEmpty(verDesdeArchivo) && !repetido)
                {
                    var arrVal = verDesdeArchivo.Split(" ");
                    versionDisponible = "Version disponible: " + arrVal[0] + " s" + arrVal[1];
                }
                else
                {
                    if (archivoLocal != null && workerInstalado != null && workerDisponible != null)
                    {
                        versionDisponible = "Version disponible: " + workerDisponible.VersionDisponible + " s" + workerDisponible.NroDescarga;

                        var resultVersion = Util.Util.CompareVersionStrings(workerInstalado.VersionInstalada, workerDisponible.VersionDisponible);
                        var resultNroDescarga = workerInstalado.NroDescarga.Value.CompareTo(workerDisponible.NroDescarga);
                        if (resultVersion < 0)
                        {
                            versionDisponible = "Version disponible: " + workerDisponible.VersionDisponible + " s" + workerDisponible.NroDescarga;
                        }
                        else if (resultVersion == 0 && resultNroDescarga < 0)
                        {
                            versionDisponible = "Version disponible: " + workerDisponible.VersionDisponible + " s" + workerDisponible.NroDescarga;
                        }
                    }
                    else
                    {
                        if (workerDisponible != null)
                        {
                            versionDisponible = "Version disponible: " + workerDisponible.VersionDisponible + " s" + workerDisponible.NroDescarga;
                        }
                    }

                }
            }
            else
            {
                if (!string.IsNullOrEmpty(verDesdeArchivo))
                {
                    var arrVal = verDesdeArchivo.Split(" ");
                    versionDisponible = "Version disponible: " + arrVal[0] + " s" + arrVal[1];
                }
            }
        }

        public bool ObtenerEstadoLicenciado(int itemAnio)
        {
            // A year counts as licensed when any value returned for GLPAR and that year equals 1.
            var estado = this.accessDal.ObtenerEstadoLicenciado("GLPAR", itemAnio).Contains(1);

            return estado;
        }

        public short ObtenerAnioEstado(int _itemAnio)
        {
            short result;

            // Substring(2) assumes a four-digit year: 2023 gives the mask "Lic32_23". The result
            // is 1 when at least one file under BIN matches and 3 otherwise.
            string mask = "Lic32_" + _itemAnio.ToString().Substring(2);
            List<ArchivoLocal> res = Util.Util.ObtenerHRArchivosExe(@"BIN\", mask);
            if (res.Count > 0)
            {
                int actualizacionesPendiente = 0;
                var localVersion = this.ObtenerArchivoLocal(_itemAnio);
                result = (actualizacionesPendiente != 0) ? (short)2 : (short)1;
            }
            else
            {
                result = 3;
            }
            
            return result;
        }

        /// <summary>
        /// Takes the last Installed and last DisponibleParaDescargar workers by Id. When
        /// versiones.csv holds a newer row for this year and short name, the installed version is
        /// compared against the file's latest; otherwise it is compared against the available
        /// worker. An update is pending when the installed version is lower; otherwise the download
        /// numbers decide. With no file row or no installed worker, the result is false.
        /// </summary>
        public bool VerificarActualizacionesPendiente(int itemAnio, Producto itemProducto, ArchivoLocal archivoLocal, bool anioLicenciado)
        {
            bool actualizacionesPendiente = false;
            if (archivoLocal != null)
            {                
                List<WorkerTask> workers = this.accessDal.ObtenerWorker(itemAnio, itemProducto.NombreCorto);
                var workerInstalado = workers.OrderBy(o => o.Id).Where(o => o.EstadoWorker == (int)WorkerTask.WorkerEstado.Instalado).Select(o => new { o.VersionInstalada, o.NroDescarga }).LastOrDefault();
                var workerDisponible = workers.OrderBy(o => o.Id).Where(o => o.EstadoWorker == (int)WorkerTask.WorkerEstado.DisponibleParaDescargar).Select(o => new { o.VersionDisponible, o.NroDescarga }).LastOrDefault();

                // The && short-circuit means VerificaVersionDesdeArchivo is only called, and
                // NroDescarga.Value only read, once an installed worker exists.
                var verificaDocsVersiones = workerInstalado != null && this.VerificaVersionDesdeArchivo(itemAnio, itemProducto.NombreCorto, workerInstalado.VersionInstalada, workerInstalado.NroDescarga.Value, archivoLocal);
                if (workerInstalado != null && verificaDocsVersiones)
                {
                    string verDesdeArchivo = this.TraeVersionDesdeArchivo(itemAnio, itemProducto.NombreCorto, archivoLocal, anioLicenciado);
                    if (!string.IsNullOrEmpty(verDesdeArchivo))
                    {
                        string[] verArr = verDesdeArchivo.Split(" ");
                        int resultVersion = Util.Util.CompareVersionStrings(workerInstalado.VersionInstalada, verArr[0]);
                        // The file result's second token must parse as an int, which
                        // TraeVersionDesdeArchivo guarantees by building it from a parsed number.
                        int resultNroDescarga = workerInstalado.NroDescarga.Value.CompareTo(int.Parse(verArr[1]));
                        if (resultVersion < 0)
                        {
                            actualizacionesPendiente = true;
                        }
                        else
                        {
                            actualizacionesPendiente = resultNroDescarga < 0;
                        }
                    }
                }
                else if (workerInstalado != null && workerDisponible != null)
                {
                    int resultVersion = Util.Util.CompareVersionStrings(workerInstalado.VersionInstalada, workerDisponible.VersionDisponible);
                    int resultNroDescarga = workerInstalado.NroDescarga.Value.CompareTo(workerDisponible.NroDescarga.Value);
                    if (resultVersion < 0)
                    {
                        actualizacionesPendiente = true;
                    }
                    else
                    {
                        actualizacionesPendiente = resultNroDescarga < 0;
                    }
                }
            }

            return actualizacionesPendiente;
        }

        /// <summary>
        /// Returns the first local file row of the year with this short name, or null; each call
        /// queries through a new AccessDal.
        /// </summary>
        public ArchivoLocal ObtenerArchivoLocal(int itemAnio, string moduloNombreCorto)
        {
            return new AccessDal().ObtenerArchivoLocal(itemAnio).Where(o => o.NombreCorto == moduloNombreCorto).FirstOrDefault();
        }

        public List<ArchivoLocal> ObtenerArchivoLocal(int itemAnio)
        {
            return new AccessDal().ObtenerArchivoLocal(itemAnio);
        }

        public List<ArchivoLocal> ObtenerArchivoLocal()
        {
            return new AccessDal().ObtenerArchivoLocal();
        }

        /// <summary>
        /// Rebuilds the HRArchivosLocal rows from what is on disk, and only when a local
        /// environment is installed. Exe files and the RAB/RAD and transfer folders are scanned
        /// once, then matched per year and product. Products are filtered as in
        /// ObtenerProductosPorAnio, with one extra Id excluded that depends on the type and on the
        /// year being after 2020. Only the first matching file per product is kept. All rows go to
        /// the database in one insert at the end.
        /// </summary>
        public void ActualizaTablaArchivo()
        {
            if (Util.Util.ExisteAmbienteLocalInstalado())
            {
                List<ArchivoLocal> archivosLocal = new List<ArchivoLocal>();
                var hrArchivosExe = Util.Util.ObtenerHRArchivosExe();
                var archivosCarpetasRABRAD = Util.Util.ObtieneCarpetasRABRAD();
                var archivosCarpetasTraspasos = Util.Util.ObtieneCarpetasTraspasos();

                foreach (var itemAnio in this.aniosRangoCompletoList)
                {
                    List<Producto> productosCatalogo = null;
                    var plusEnterprise = this.ObtenerPlusEnterprise(itemAnio);

                    if (plusEnterprise.HRTipo == "E")
                    {
                        int productoRabRadExcluyente = itemAnio > 2020 ? 6 : 8;
                        productosCatalogo = this.productosFullCatalogo.Where(o => !o.ProductoRed && o.IdGlpar != "2" && o.Id != productoRabRadExcluyente).ToList();
                    }
                    else
                    {
                        int productoRabRadExcluyente = itemAnio > 2020 ? 5 : 7;
                        productosCatalogo = this.productosFullCatalogo.Where(o => !o.ProductoRed && o.IdGlpar != "7" && o.Id != productoRabRadExcluyente).ToList();
                    }

                    foreach (var itemProducto in productosCatalogo)
                    {
                        List<ArchivoLocal> archivosHRTemp = new List<ArchivoLocal>();
                        if (itemProducto.IdGlpar == "7")
                        {
                            // IdGlpar "7" looks in the first RAB/RAD folder whose name contains
                            // the previous year's last two digits: year 2023 searches a folder
                            // containing "22", for an "Enterprise" xml.
                            var carpetaEnterprise = archivosCarpetasRABRAD.Where(o => o.Contains((itemAnio - 1).ToString().Substring(2))).FirstOrDefault();
                            archivosHRTemp = Util.Util.ObtenerHRArchivosExe(carpetaEnterprise, "Enterprise", false, "xml");
                        }
                        else if (itemProducto.IdGlpar == "8")
                        {
                            // IdGlpar "8" uses the transfer folder containing the year's own two
                            // digits and searches exe files with the product's filter.
                            var carpetaPlus = archivosCarpetasTraspasos.Where(o => o.Contains(itemAnio.ToString().Substring(2))).FirstOrDefault();
                            archivosHRTemp = Util.Util.ObtenerHRArchivosExe(carpetaPlus, itemProducto.ExeNombreFiltro, false, "exe");
                        }
                        else
                        {
                            // Other products match exe names, uppercased and stripped of ".EXE",
                            // against filter plus two-digit year. An HRRAD filter also accepts the
                            // RAB name: for 2022, both HRRAD22 and HRRAB22 match.
                            var exeNombreFiltro = itemProducto.ExeNombreFiltro.ToUpper() + itemAnio.ToString().Substring(2);
                            archivosHRTemp = itemProducto.ExeNombreFiltro.ToUpper() == "HRRAD" ? 
                                hrArchivosExe.Where(o => o.NombreProducto.Trim().ToUpper().Replace(".EXE", string.Empty) == exeNombreFiltro || o.NombreProducto.Trim().ToUpper().Replace(".EXE", string.Empty) == "HRRAB" + itemAnio.ToString().Substring(2)).ToList():
                                hrArchivosExe.Where(o => o.NombreProducto.Trim().ToUpper().Replace(".EXE", string.Empty) == exeNombreFiltro).ToList();
                        }

                        if (archivosHRTemp.Count > 0)
                        {                            
                            var archivoHRTemp = archivosHRTemp.First();
                            // The object returned by the scan is changed in place and becomes the
                            // row that is inserted.
                            archivoHRTemp.Anio = itemAnio;
                            bool agregaArchivo;

                            if(itemProducto.IdGlpar == "7")
                            {
                                var archivosTemp = this.accessDal.ObtenerArchivoLocal(itemAnio, itemProducto.NombreCorto);
                                if (archivosTemp.Count > 0)
                                {                                    
                                    // The version comes from the existing database row, falling
                                    // back to VersionHomologada when Version is empty. Without an
                                    // existing row, the scanned values stay.
                                    archivoHRTemp.Version = string.IsNullOrEmpty(archivosTemp.First().Version) ? archivosTemp.First().VersionHomologada : archivosTemp.First().Version;
                                    archivoHRTemp.VersionHomologada = archivosTemp.First().VersionHomologada;
                                }

                                archivoHRTemp.NombreCorto = itemProducto.NombreCorto;
                                archivoHRTemp.NombreProducto = itemProducto.Descripcion;
                                // IdGlpar "7" rows are always added once a file is found; other
                                // products also need IsHRSoftwareInstalled to confirm.
                                agregaArchivo = true;
                            }
                            else
                            {
                                // For 2021 only, a RAB product is relabelled as RAD / HR-RAD.
                                archivoHRTemp.NombreCorto = (itemAnio == 2021 && itemProducto.NombreCorto.Contains("RAB")) ? "RAD" : itemProducto.NombreCorto;
                                archivoHRTemp.NombreProducto = (itemAnio == 2021 && itemProducto.Descripcion.Contains("RAB")) ? "HR-RAD" : itemProducto.Descripcion;
                                agregaArchivo = Util.Util.IsHRSoftwareInstalled(itemAnio, itemProducto.Descripcion);
                            }                            

                            archivoHRTemp.Activo = true;
                            
                            if (agregaArchivo) archivosLocal.Add(archivoHRTemp);
                        }
                    }
                }

                this.accessDal.InsertaTablaArchivo("HRACTUALIZACIONES", archivosLocal);
            }
        }

        /// <summary>
        /// Returns true at the first versiones.csv row for this year and short name whose version
        /// is higher than the installed one, or equal with a higher download number. For example,
        /// installed 1.4 with download 2, against a row "1.4;3", gives true. The file column is
        /// uppercased before comparing, so nombreCorto must be uppercase to match. A null
        /// archivoLocal always gives false.
        /// </summary>
        public bool VerificaVersionDesdeArchivo(int itemAnio, string nombreCorto, string versionInstalada, int nroDescarga, ArchivoLocal archivoLocal)
        {
            bool repetido = false;
            string filePath = Util.Util.RutaInstalacionHR + @"HRACTUALIZACIONES\DOCS\versiones.csv";
            if (File.Exists(filePath))
            {
                var versiones = Util.Util.ObtenerArchivoVersiones(filePath, ";");
                foreach (var itemVer in versiones)
                {
                    // Every row is parsed before the filter: a non-numeric year or download
                    // number, or a type column that is not exactly one character, throws.
                    var itemVerAnio = int.Parse(itemVer[0]);
                    var itemVerNombreCorto = itemVer[1].ToUpper();
                    var itemVerVersion = itemVer[2];
                    var itemVerNroDescarga = int.Parse(itemVer[3]);
                    var itemVerTipoAct = char.Parse(itemVer[4]);

                    if (itemVerAnio == itemAnio && itemVerNombreCorto == nombreCorto && archivoLocal != null)
                    {
                        var resultVersion = Util.Util.CompareVersionStrings(versionInstalada, itemVerVersion);
                        var resultNroDescarga = nroDescarga.CompareTo(itemVerNroDescarga);
                        if (resultVersion < 0)
                        {
                            repetido = true;
                            break;
                        }
                        else if (resultVersion == 0 && resultNroDescarga < 0)
                        {
                            repetido = true;
                            break;
                        }
                    }
                }
            }

            return repetido;
        }

        /// <summary>
        /// Returns "version download-number" for the highest version of this year and short name,
        /// ordered by ComparadorVersiones, with the largest download number among rows of that
        /// version. It returns an empty string when the file or a matching row is missing. Rows
        /// 1.2/5, 1.3/1 and 1.3/4 give "1.3 4". Without a local file row, only rows of type "M"
        /// count. The short name is compared case-sensitively here.
        /// </summary>
        public string TraeVersionDesdeArchivo(int itemAnio, string nombreCorto, ArchivoLocal archivoLocal, bool anioLicenciado)
        {
                string versionDisponible = "";
                string filePath = Util.Util.RutaInstalacionHR + @"HRACTUALIZACIONES\DOCS\versiones.csv";
                if (File.Exists(filePath))
                {
                    var versiones = Util.Util.ObtenerArchivoVersiones(filePath, ";");
                    var ultimaVersionDisponibleVersion =
                            archivoLocal == null ?
                            versiones.Where(o => int.Parse(o[0]) == itemAnio && o[1] == nombreCorto && o[4]=="M").Select(o => o[2]).OrderBy(o => o, Util.Util.ComparadorVersiones).LastOrDefault() :
                            versiones.Where(o => int.Parse(o[0]) == itemAnio && o[1] == nombreCorto).Select(o => o[2]).OrderBy(o => o, Util.Util.ComparadorVersiones).LastOrDefault();
                    if (ultimaVersionDisponibleVersion != null)
                    {
                        var ultimaVersionDisponibleNroDescarga =
                            archivoLocal == null ? 
                                versiones.Where(o => int.Parse(o[0]) == itemAnio && o[1] == nombreCorto && o[2] == ultimaVersionDisponibleVersion && o[4]== "M").Select(o => int.Parse(o[3])).Max() :
                                versiones.Where(o => int.Parse(o[0]) == itemAnio && o[1] == nombreCorto && o[2] == ultimaVersionDisponibleVersion).Select(o => int.Parse(o[3])).Max()
                            ;
                        versionDisponible = ultimaVersionDisponibleVersion + " " + ultimaVersionDisponibleNroDescarga.ToString();
                    }
                }

                return versionDisponible;
        }

        public bool ActualizaVersionPlusEnterprise(int itemAnio, string nombreCorto, string version, string versionHomologada)
        {
            return accessDal.ActualizarVersionPlusEnterprise("HRACTUALIZACIONES", itemAnio, nombreCorto, version, versionHomologada);
        }

        public bool ActualizarPlusEnterprise(PlusEnterprise plusEnterprise)
        {
            return accessDal.ActualizarPlusEnterprise("HRACTUALIZACIONES", plusEnterprise);
        }

        public PlusEnterprise ObtenerPlusEnterprise(int itemAnio)
        {
            // Null when the table has no row for the year.
            return accessDal.ObtenerPlusEnterprise("HRACTUALIZACIONES", itemAnio).FirstOrDefault();
        }

        /// <summary>
        /// "E" when the year's RAD row (from 2021) or RAB row exists and its folder holds an
        /// Enterprise xml; any other case gives "P".
        /// </summary>
        public string ObtenerTipoRabRad(int itemAnio)
        {
            string nombreCorto = itemAnio > 2020 ? "RAD" : "RAB";
            var archivo = this.ObtenerArchivoLocal(itemAnio, nombreCorto);
            bool resultado = false;
            if (archivo != null)
            {
                resultado = Util.Util.ObtieneArchivosLocal(archivo.Ubicacion, "Enterprise", false, "xml").Count > 0;
            }

            if (!resultado)
            {
                return "P";
            }
            
            return "E";
        }

        public string ObtenerRutConsulta(string itemAnio)
        {
            string rutConsulta = accessDal.ObtenerRutConsulta("GLPAR", itemAnio);
            if (!string.IsNullOrEmpty(rutConsulta)) 
                return rutConsulta;

            // Callers get "0" instead of null or an empty value.
            return "0";
        }

        /// <summary>
        /// Seeds the local tables in a fixed order: products, PlusEnterprise rows, local files,
        /// then workers. The file scan reads PlusEnterprise rows and the two fields set in the
        /// constructor, and the worker seed reads the file rows, so reordering breaks the later
        /// steps.
        /// </summary>
        public void EstableceValoresInicialAmbienteLocal()
        {
            bool productosCatalogoNecesitaInsert = this.accessDal.TablaVacia("HRACTUALIZACIONES", "HRProductos");
            // The resource list is read even when neither insert below uses it.
            var productosTxtTemp = this.ObtenerTxtProductosCatalogo();
            if (productosCatalogoNecesitaInsert)
            {
                this.accessDal.InsertarProducto("HRACTUALIZACIONES", productosTxtTemp);
            }
            else
            {
                bool existeCampo = this.accessDal.ColumnaExiste("HRACTUALIZACIONES", "HRProductos", "HRProductoRed");
                // An existing table without the HRProductoRed column is dropped, recreated and
                // refilled. The && chain stops at the first step that returns false, leaving the
                // table as that step left it.
                if (!existeCampo && this.accessDal.BorrarTabla("HRACTUALIZACIONES", "HRProductos") && this.accessDal.CreaTablaAmbienteLocal("HRACTUALIZACIONES", "HRProductos"))
                {
                    this.accessDal.InsertarProducto("HRACTUALIZACIONES", productosTxtTemp);
                }
            }

            bool plusEnterpriseNecesitaInsert = this.accessDal.TablaVacia("HRACTUALIZACIONES", "HRPlusEnterprise");
            var rangoCompletoAnios = this.ObtenerRangoCompletoAnios();
            var plusEnterpriseDb = this.accessDal.ObtenerPlusEnterprise("HRACTUALIZACIONES");
            // Only the row count is compared with the year range, so a table with the right count
            // but different years is kept. Otherwise every row is deleted and one row per year is
            // rebuilt.
            if (plusEnterpriseNecesitaInsert || rangoCompletoAnios.Count != plusEnterpriseDb.Count)
            {
                List<PlusEnterprise> plusEnterprises = new List<PlusEnterprise>();                
                this.accessDal.BorrarPlusEnterprise("HRACTUALIZACIONES");
                var archivosCarpetasRABRAD = Util.Util.ObtieneCarpetasRABRAD();
                foreach (var itemAnio in rangoCompletoAnios)
                {
                    // As in the file scan, the Enterprise check uses the previous year's folder:
                    // 2021 looks for a folder containing "20" and records short name "RAD"; years
                    // up to 2020 record "RAB".
                    var carpetaEnterprise = archivosCarpetasRABRAD.Where(o => o.Contains((itemAnio - 1).ToString().Substring(2))).FirstOrDefault();
                    bool esEnterprise = Util.Util.ObtenerHRArchivosExe(carpetaEnterprise, "Enterprise", false, "xml").Count > 0;
                    plusEnterprises.Add(new PlusEnterprise { HRAnio = itemAnio, HRNombreCorto = itemAnio > 2020 ? "RAD" : "RAB", HRTipo = esEnterprise ? "E" : "P", HRTipoDescripcion = esEnterprise ? "HR Enterprise" : "HR Plus" });
                }

                this.accessDal.InsertarPlusEnterprise("HRACTUALIZACIONES", plusEnterprises);
            }


            if (this.accessDal.TablaVacia("HRACTUALIZACIONES", "HRArchivosLocal"))
            {
                this.ActualizaTablaArchivo();
            }

            // Gives each local file an Installed worker with download number 1 and type "M".
            // VerificarActualizacionesPendiente then has a baseline to compare against; its
            // VersionInstalada comes from the file's VersionHomologada.
            if (this.accessDal.TablaVacia("HRACTUALIZACIONES", "HRWorkerTask"))
            {
                List<WorkerTask> workers = new List<WorkerTask>();
                var archivosLocales = this.ObtenerArchivoLocal();
                foreach (var itemArchivoLocal in archivosLocales)
                {
                    WorkerTask worker = new WorkerTask()
                    {
                        Anio = itemArchivoLocal.Anio.ToString(),
                        NombreCorto = itemArchivoLocal.NombreCorto,
                        VersionInstalada = itemArchivoLocal.VersionHomologada,
                        EstadoWorker = (int)WorkerTask.WorkerEstado.Instalado,
                        NroDescarga = 1,
                        TipoActualizacion = "M",
                        FechaOperacion = DateTime.Now.ToString("dd/MM/yyy HH:mm:ss")
                    };
                    workers.Add(worker);
                }

                this.accessDal.InsertarWorker("HRACTUALIZACIONES", workers);
            }
        }
    }
}
