using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace WindowsFormsApp
{
    public partial class MainForm : Form
    {
        public List<int> aniosRangoCompletoList;
        public List<Producto> productosFullCatalogo;
        public List<Producto> productosAnioCatalogo;

        public int timeoutsec { get; private set; }
        FormNotificationImage formNotification;
        private AccessDal accessDal;
        private System.Timers.Timer tmrTimeOut;

        private string pathActualizacionesAPP;

        /// <summary>
        /// Order matters. accessDal must exist before the catalog loads, and the years list must be
        /// filled before ObtenerProductosPorAnio iterates it, which in turn reads
        /// productosFullCatalogo.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();

            var wa = Screen.GetWorkingArea(this);
            // Bottom-right of the working area. For example, a 1920x1040 area and a 250x300 form
            // give (1670, 740).
            this.Location = new Point(wa.Right - Size.Width, wa.Bottom - Size.Height);
            this.TopMost = true;
            this.StartPosition = FormStartPosition.Manual;
            // System.Timers.Timer raises Elapsed on a thread-pool thread, which is why the tick
            // handler marshals to the UI thread.
            tmrTimeOut = new System.Timers.Timer();
            this.tmrTimeOut.Elapsed += new System.Timers.ElapsedEventHandler(this.tmrTimeOut_Tick);
            this.formNotification = new FormNotificationImage();
            pathActualizacionesAPP = $"{Util.RutaInstalacionHR}HRACTUALIZACIONES\\UPDATES\\HRACTUALIZACIONESAPP\\";

            this.accessDal = new AccessDal();
            this.aniosRangoCompletoList = ObtenerRangoCompletoAnios();
            this.productosFullCatalogo = ObtenerProductoFullCatalogo();
            this.productosAnioCatalogo = ObtenerProductosPorAnio();
            this.EjecutarEnBandejaDeSistema();
            this.NotificaVersionDisponibleHRActualizaciones("Aún no hay actualizaciones disponibles.", false);
            this.SetearVisible(false);
        }

        /// <summary>
        /// Advances the self-update one stage per call. With no zip it starts a download, whose
        /// completion unzips and calls back here. With a zip but no folder it extracts. With the
        /// folder present it installs, if no worker is busy. invocadoDesdeLinkLabel only decides
        /// whether outcome messages are shown.
        /// </summary>
        public void VerificaHRActualizacionesApp(bool invocadoDesdeLinkLabel = false)
        {
            var archivosLocalesHRActualizaciones = Util.ObtenerHRArchivosExe(Util.RutaInstalacionHRActualizaciones, "HRActualizaciones", false, "exe");

            var filePath = Util.RutaInstalacionHR + "HRACTUALIZACIONES\\DOCS\\versiones.csv";
            if (System.IO.File.Exists(filePath))
            {
                var fileLines = Util.ObtenerArchivoVersiones(filePath, ";");
                // As used here, versiones.csv columns are [0] year, [1] short name, [2] version,
                // [3] download number, [4] status, [5] URL. This picks the highest version among
                // "ACT" rows with status "A".
                var lastHRActualizacionesApp = fileLines.Where(o => o[1] == "ACT" && o[4] == "A").OrderBy(o => o[2], Util.ComparadorVersiones).LastOrDefault();
                // With no ACT row or no local exe, nothing changes, and the label keeps its
                // previous text.
                if (lastHRActualizacionesApp != null && archivosLocalesHRActualizaciones.Count > 0)
                {
                    // Only the first local exe found is compared.
                    var archivoLocalHRActualizaciones = archivosLocalesHRActualizaciones.First();
                    if (Util.CompareVersionStrings(lastHRActualizacionesApp[2], archivoLocalHRActualizaciones.VersionHomologada) > 0)
                    {
                        if (!this.Visible)
                            this.SetearVisible(true);

                        NotificaVersionDisponibleHRActualizaciones($"La versión: {lastHRActualizacionesApp[2]} está ahora disponible.", true);

                        // For a year of "2024", "act" and version "3.1.0" this gives
                        // "2024_ACT_3.1.0", the name of both the zip and the extracted folder.
                        string appNombre = $"{lastHRActualizacionesApp[0]}_{lastHRActualizacionesApp[1].ToUpper()}_{lastHRActualizacionesApp[2]}";
                        if (System.IO.File.Exists(pathActualizacionesAPP + $"{appNombre}.zip"))
                        {
                            if (System.IO.Directory.Exists(pathActualizacionesAPP + $"{appNombre}"))
                            {
                                // Checked before closing the running app, so it is not closed when
                                // the install cannot proceed.
                                if (PuedeActualizarHRActualizaciones())
                                {
                                    // The copy only starts once the running app has been closed,
                                    // so its files are not in use.
                                    if (Util.CierraAppExterna(archivoLocalHRActualizaciones.NombreTecnico))
                                    {
                                        if (Util.CopiarArchivos(pathActualizacionesAPP + $"{appNombre}", Util.RutaInstalacionHRActualizaciones, true, true))
                                        {
                                            NotificaVersionDisponibleHRActualizaciones($"Aplicativo actualizado versión: {lastHRActualizacionesApp[2]}", false);
                                            // Removing the package after success makes the next
                                            // check start from the download stage for any newer
                                            // version.
                                            Util.BorrarArchivos(pathActualizacionesAPP, appNombre);
                                            Util.AbrirAppExterna(Util.RutaInstalacionHRActualizaciones + @"\HRActualizaciones.exe");
                                            if (invocadoDesdeLinkLabel)
                                                AutoClosingMessageBox.Show("Felicitaciones, el aplicativo HRActualizaciones ha sido actualizado correctamente!", "Advertencia (mensaje se cerrara: 5 segundos...)", 7000, MessageBoxIcon.Asterisk);
                                        }
                                        else
                                        {
                                            // Deleted on copy failure too, so the next pass
                                            // downloads it again.
                                            Util.BorrarArchivos(pathActualizacionesAPP, appNombre);
                                            if (invocadoDesdeLinkLabel)
                                                AutoClosingMessageBox.Show("Error al actualizar el aplicativo HRActualizaciones por favor intente mas tarde!", "Advertencia (mensaje se cerrara: 5 segundos...)", 7000, MessageBoxIcon.Hand);
                                        }
                                    }
                                    else
                                    {
                                        if(invocadoDesdeLinkLabel)
                                            AutoClosingMessageBox.Show("Por favor cierre el aplicativo HRActualizaciones o vuelva a inentar mas tarde para continuar con la actualización!", "Advertencia (mensaje se cerrara: 5 segundos...)", 7000, MessageBoxIcon.Exclamation);
                                    }
                                }
                                else
                                {
                                    if (invocadoDesdeLinkLabel)
                                        AutoClosingMessageBox.Show("Aplicativo HRActualizaciones esta trabanjado en tareas importante de comprobación, por favor intente mas tarde!", "Advertencia (mensaje se cerrara: 5 segundos...)", 7000, MessageBoxIcon.Exclamation);
                                }
                            }
                            else
                            {
                                DescomprimirArchivo(pathActualizacionesAPP + $"{appNombre}.zip", pathActualizacionesAPP + appNombre);
                            }
                        }
                        else
                        {
                            DescargarDesdeURL(lastHRActualizacionesApp[0], pathActualizacionesAPP, lastHRActualizacionesApp[5], appNombre + ".zip");
                        }
                    }
                    else
                    {
                        NotificaVersionDisponibleHRActualizaciones("Aún no hay actualizaciones disponibles.", false);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the panel on every call. For each year and product, the newest csv row (highest
        /// version, then highest download number) is compared with local state. A notice is added
        /// when the csv version is higher, or the version is equal and its download number is
        /// higher.
        /// </summary>
        public void VerificaHRProductosApp()
        {
            this.panelHRProductos.Controls.Clear();
            var hayNotificaciones = false;
            var filePath = Util.RutaInstalacionHR + "HRACTUALIZACIONES\\DOCS\\versiones.csv";
            if (System.IO.File.Exists(filePath))
            {
                var fileLines = Util.ObtenerArchivoVersiones(filePath, ";");
                foreach (var itemAnio in this.aniosRangoCompletoList)
                {
                    var productosPorAnio = this.productosAnioCatalogo.Where(o => o.Anio == itemAnio.ToString());                    
                    var archivosLocalesPorAnio = this.accessDal.ObtenerArchivoLocal(itemAnio);
                    foreach (var itemProducto in productosPorAnio)
                    {
                        var workerlocal = accessDal.ObtenerWorker(itemAnio, itemProducto.NombreCorto);
                        var estadoWorkerFinalizado = workerlocal.Where(o => o.EstadoWorker == (int)Util.WorkerEstado.Instalado).LastOrDefault();
                        var estadoWorkerDescargado = workerlocal.Where(o => o.EstadoWorker == (int)Util.WorkerEstado.Descargado).LastOrDefault();
                        var archivoProducto = archivosLocalesPorAnio.Where(o => o.NombreCorto == itemProducto.NombreCorto).FirstOrDefault();
                        // Column 3 must parse as an integer; otherwise this throws out of the
                        // whole check.
                        var itemProductoFileItem = fileLines.Where(o => o[0] == itemAnio.ToString() && o[1] == itemProducto.NombreCorto).OrderBy(o => o[2], Util.ComparadorVersiones).ThenBy(o => int.Parse(o[3])).LastOrDefault();
                        if (itemProductoFileItem != null)
                        {
                            if (archivoProducto == null)
                            {
                                // Not installed and nothing downloaded: always notify.
                                if (estadoWorkerDescargado == null)
                                {
                                    hayNotificaciones = true;
                                    AgregarNotificacionProducto(itemAnio.ToString(), itemProducto.Descripcion, itemProductoFileItem[2] + " s" + itemProductoFileItem[3]);
                                }
                                else
                                {
                                    int comparacionVersion = Util.CompareVersionStrings(estadoWorkerDescargado.VersionDisponible, itemProductoFileItem[2]);
                                    // Safe to dereference because ObtenerWorker maps null
                                    // NroDescarga to 0.
                                    int comparacionNroDescarga = estadoWorkerDescargado.NroDescarga.Value.CompareTo(int.Parse(itemProductoFileItem[3]));
                                    if (comparacionVersion < 0)
                                    {
                                        hayNotificaciones = true;
                                        AgregarNotificacionProducto(itemAnio.ToString(), itemProducto.Descripcion, itemProductoFileItem[2] + " s" + itemProductoFileItem[3]);
                                    }
                                    else if (comparacionVersion == 0)
                                    {
                                        if (comparacionNroDescarga < 0)
                                        {
                                            hayNotificaciones = true;
                                            AgregarNotificacionProducto(itemAnio.ToString(), itemProducto.Descripcion, itemProductoFileItem[2] + " s" + itemProductoFileItem[3]);
                                        }
                                    }
                                }
                                
                            }
                            else
                            {
                                int comparacionVersion =  (estadoWorkerFinalizado == null) ? Util.CompareVersionStrings(archivoProducto.VersionHomologada, itemProductoFileItem[2]) : Util.CompareVersionStrings(estadoWorkerFinalizado.VersionInstalada, itemProductoFileItem[2]);
                                // An installed file with no installed worker counts as download 1.
                                // This comparison is textual, so "1" against "2" gives less than 0
                                // and notifies, while "1" against "1" does not.
                                int comparacionNroDescarga = (estadoWorkerFinalizado == null) ? "1".CompareTo(itemProductoFileItem[3]) : estadoWorkerFinalizado.NroDescarga.Value.CompareTo(int.Parse(itemProductoFileItem[3]));
                                if (comparacionVersion < 0)
                                {
                                    hayNotificaciones = true;
                                    AgregarNotificacionProducto(itemAnio.ToString(), itemProducto.Descripcion, itemProductoFileItem[2] + " s" + itemProductoFileItem[3]);
                                }
                                else if (comparacionVersion == 0)
                                {
                                    if (comparacionNroDescarga < 0)
                                    {
                                        hayNotificaciones = true;
                                        AgregarNotificacionProducto(itemAnio.ToString(), itemProducto.Descripcion, itemProductoFileItem[2] + " s" + itemProductoFileItem[3]);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if(hayNotificaciones)
            {
                this.linkLabelMensajeHRProductos.Enabled = true;
                this.linkLabelMensajeHRProductos.Text = "ver mas detalle";
                this.linkLabelMensajeHRProductos.AutoSize = false;
                this.linkLabelMensajeHRProductos.Left = 170;
                this.linkLabelMensajeHRProductos.Height = 20;
                this.SetearVisible(true);
            }
            else
            {
                this.linkLabelMensajeHRProductos.Enabled = false;
                this.linkLabelMensajeHRProductos.Text = "sin actualizaciones disponibles por ahora";
                this.linkLabelMensajeHRProductos.AutoSize = true;
                this.linkLabelMensajeHRProductos.Left = 20;
            }
        }

        /// <summary>
        /// Stacks 75 px rows. Top is 8 for the first row, then 75 * count: 75, 150 and so on.
        /// </summary>
        public void AgregarNotificacionProducto(string anio, string descripcionProducto, string versionProducto)
        {
            int count = this.panelHRProductos.Controls.Count;
            var panel = new Panel();
            panel.Text = "";
            panel.Top = (count > 0) ? 75 * count : 8;
            panel.Width = 230;
            panel.Height = 75;
            panel.Left = 8;
            panel.BorderStyle = BorderStyle.None;
            panel.Dock = DockStyle.None;
            Label LabelAnio = new Label();
            LabelAnio.Text = anio + ": " + descripcionProducto;
            LabelAnio.Font = new Font("Tahoma", 8, FontStyle.Bold);
            LabelAnio.Top = 10;
            LabelAnio.Left = 12;
            LabelAnio.Width = 185;
            Label Labelproducto = new Label();
            Labelproducto.Text = "Version disponible: " + versionProducto;
            Labelproducto.Font = new Font("Tahoma", 8, FontStyle.Italic);
            Labelproducto.Top = 30;
            Labelproducto.Left = 12;
            Labelproducto.Width = 200;
            Label Labelalambre = new Label();
            Labelalambre.Text = "________________________________________________";
            Labelalambre.Left = 10;
            Labelalambre.Top = 45;
            Labelalambre.Width = 220;
            Labelalambre.ForeColor = Color.Gray;
            panel.Controls.Add(LabelAnio);
            panel.Controls.Add(Labelproducto);
            panel.Controls.Add(Labelalambre);
            this.panelHRProductos.Controls.Add(panel);
        }

        public void DescargarDesdeURL(string anio, string carpetaRuta, string archivoUrl, string nombreArchivo)
        {
            try
            {
                string rut = accessDal.ObtenerRutConsulta("GLPAR", anio);
                // The RUT from GLPAR is appended as the last path segment. With no active key it
                // is null, and the URL ends in "/".
                archivoUrl = archivoUrl + "/" + rut;

                using (WebClient client = new WebClient())
                {
                    client.Headers.Add("Authorization", $"Bearer {Util.token}");
                    // Runs even when the download failed or was cancelled. A bad package is then
                    // handled by the unzip step.
                    client.DownloadFileCompleted += (sender, e) =>
                    {
                        DescargaCompletada(carpetaRuta + nombreArchivo, carpetaRuta + nombreArchivo.Replace(".zip", ""));
                    };
                    client.DownloadFileAsync(new Uri(archivoUrl), carpetaRuta + nombreArchivo);
                }
            }
            catch (Exception)
            {
                System.Threading.Thread.Sleep(5000);
                AutoClosingMessageBox.Show("Error al descargar nueva actualizacion para HRActualizaciones. Si el problema persiste porfavor contacte a mesa de ayuda!", "Advertencia (mensaje se cerrara: 5 segundos...)", 7000, MessageBoxIcon.Exclamation);                
            }
        }

        public void DescargaCompletada(string archivoRuta, string carpetaUnzip)
        {
            DescomprimirArchivo(archivoRuta, carpetaUnzip);
        }

        /// <summary>
        /// When Util flags the zip as invalid nothing is done here. A good extraction re-runs the
        /// update check to reach the install stage.
        /// </summary>
        public void DescomprimirArchivo(string archivoRuta, string carpetaUnzip)
        {
            bool isInvalidZip;
            var result = Util.DescomprimirArchivo(archivoRuta, carpetaUnzip, out isInvalidZip);
            if(!isInvalidZip)
            {
                if (result)
                {
                    this.VerificaHRActualizacionesApp(false);
                }
                else
                {
                    //paquete no valido (descarga fallida): se borra para descargarlo de nuevo y no copiar una carpeta vacia
                    Util.BorrarArchivos(pathActualizacionesAPP, carpetaUnzip.Substring(pathActualizacionesAPP.Length));
                }
            }
        }

        public void NotificaVersionDisponibleHRActualizaciones(string mensajeNotificacion, bool estaDisponible)
        {
            this.labelHRActualizacionesDesc.ForeColor = (estaDisponible) ? Color.Black : Color.Gray;
            this.labelHRActualizacionesDesc.Text = mensajeNotificacion;
            this.linkLabelActualizarHRactual.Enabled = estaDisponible;
        }

        private void linkLabelActualizarHRactual_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.VerificaHRActualizacionesApp(true);
        }

        /// <summary>
        /// Returns false when the recent worker read failed and true when it returned no rows.
        /// Otherwise it is true only if no worker from the last 30 minutes is downloading or
        /// installing.
        /// </summary>
        public bool PuedeActualizarHRActualizaciones()
        {
            var wr = this.ObtenerEstadoWorkerHRProductos();
            return (wr == null) ? false : (wr.Count == 0) ? true : wr.Where(o => o.EstadoWorker.Value == (int)Util.WorkerEstado.Descargando || o.EstadoWorker.Value == (int)Util.WorkerEstado.Instalando).Count() == 0;
        }

        private List<WorkerTask> ObtenerEstadoWorkerHRProductos()
        {
            // DateTime.ToString uses the current culture, and AccessDal parses it with CDate, so
            // both must agree on the date format.
            return this.accessDal.ObtenerEstadoWorkerHRProductos(DateTime.Now.AddMinutes(-30).ToString());
        }

        /// <summary>
        /// Years run from 2018 to the largest year in csv column 0, or to the current year when the
        /// file is missing. A csv maxing at 2024 gives 2018..2024, 7 years. An empty file makes Max
        /// throw, as does a non-numeric year.
        /// </summary>
        public List<int> ObtenerRangoCompletoAnios()
        {
            int maxYear = DateTime.Now.Year;
            var filePath = Util.RutaInstalacionHR + "HRACTUALIZACIONES\\DOCS\\versiones.csv";
            if (System.IO.File.Exists(filePath))
            {
                var fileLines = Util.ObtenerArchivoVersiones(filePath, ";");
                maxYear = fileLines.Select(o => int.Parse(o[0])).Max();
            }
            List<int> anios = new List<int>();
            for (int i = 2018; i <= maxYear; i++)
            {
                anios.Add(i);
            }
            return anios;
        }

        /// <summary>
        /// Showing starts a 50 s timer that hides the form. Hiding does not stop it, and
        /// System.Timers.Timer repeats by default, so it keeps firing every 50 s.
        /// </summary>
        public void SetearVisible(bool visibleForm)
        {
            if (visibleForm)
            {
                this.tmrTimeOut.Interval = 50000;
                this.tmrTimeOut.Enabled = true;
                this.tmrTimeOut.Start();
                Util.FadeForm(this, 80, true);
            }
            else
            {
                this.Visible = visibleForm;
            }
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            this.SetearVisible(false);
        }

        /// <summary>
        /// A new image form is created on every click.
        /// </summary>
        private void linkLabelMensajeHRProductos_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.formNotification = new FormNotificationImage();
            this.formNotification.Visible = true;
            AutoClosingMessageBox.Show("Para ver mas detalle de las actualizacion dirijase al icono de la barra de tareas de su PC segun se muestra en la imagen de referencia y haga click!", "Advertencia (mensaje se cerrara: 10 segundos...)", 14000, MessageBoxIcon.Exclamation);
        }

        private void tmrTimeOut_Tick(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke((Action)(() => this.SetearVisible(false)));
            }
            else
            {
                this.SetearVisible(false);
            }
        }

        private void EjecutarEnBandejaDeSistema()
        {
            this.ShowInTaskbar = false;
            this.notifyIcon.Visible = true;
            // Starts minimized when Program.hrActualizacionesInstalado is set; the tray icon is
            // the way back in.
            this.WindowState = (Program.hrActualizacionesInstalado) ? FormWindowState.Minimized : FormWindowState.Normal;

            //CONTEXT MENU
            ContextMenuStrip m = new ContextMenuStrip();
            m.ItemClicked += new ToolStripItemClickedEventHandler(contextMenuStrip_ItemClicked);
            m.Items.Add(new ToolStripMenuItem() { Name = "itemCerrar", Text = "Cerrar", });
            this.notifyIcon.ContextMenuStrip = m;
        }

        private void notifyIcon_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.SetearVisible(true);                
                if (this.WindowState == FormWindowState.Minimized)
                    this.WindowState = FormWindowState.Normal;
            }
        }

        private void contextMenuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem.Name == "itemCerrar")
            {
                this.Close();
            }
        }

        /// <summary>
        /// Fallback catalog from a string resource. Records are split on ';' and fields on ',' in
        /// the order Id, IdGlpar, Descripcion, NombreCorto, ExeNombreFiltro, Activo, ProductoRed.
        /// An empty or short record throws, including one left by a trailing ';'.
        /// </summary>
        public List<Producto> ObtenerTxtProductosCatalogo()
        {
            var result = new List<Producto>();
            // LoadFrom resolves a relative path against the current directory.
            var thisAssembly = Assembly.LoadFrom("CL.CyvaVio.Data.dll");
            var resourceManager = new ResourceManager("CL.CyvaVio.Data.Properties.Resources", thisAssembly);
            string[] productos = resourceManager.GetString("ProductosDisponiblesPrimeraCarga").Split(new char[] { ';' });
            foreach (string p in productos)
            {
                var producto = p.Split(new char[] { ',' });
                result.Add(new Producto() { Id = int.Parse(producto[0]), IdGlpar = producto[1], Descripcion = producto[2].Trim(), NombreCorto = producto[3].Trim(), ExeNombreFiltro = producto[4].Trim(), Activo = bool.Parse(producto[5]), ProductoRed = bool.Parse(producto[6])});
            }
            return result;
        }

        /// <summary>
        /// The fallback is used when the database read failed, since ObtenerProducto then clears
        /// its list, or when the table is empty. Only active products are kept either way.
        /// </summary>
        public List<Producto> ObtenerProductoFullCatalogo()
        {
            var productosCatalogoFull = accessDal.ObtenerProducto("HRACTUALIZACIONES");
            if (productosCatalogoFull.Count <= 0)
            {
                var dataProductosTxtPred = ObtenerTxtProductosCatalogo();
                return dataProductosTxtPred.Where(o => o.Activo).ToList();
            }
            else
            {
                return productosCatalogoFull.Where(o => o.Activo).ToList(); ;
            }
        }

        /// <summary>
        /// Non-network products are expanded per year. An "E" row for the year switches to the
        /// "-ENT" module pair and the other excluded IdGlpar. Before 2021 only the AB module of the
        /// pair is listed. From 2021 exactly one is listed: AB when its local file exists,
        /// otherwise AD. The copies leave ExeNombreFiltro and ProductoRed unset.
        /// </summary>
        public List<Producto> ObtenerProductosPorAnio()
        {
            List<Producto> result = new List<Producto>();

            foreach (var itemAnio in this.aniosRangoCompletoList)
            {
                List<Producto> listaProductos = null;
                string nombreModuleAB = null;
                string nombreModuleAD = null;
                var plusEnterprise = ObtenerPlusEnterprise(itemAnio);
                // With no row for the year, the non-enterprise branch applies.
                if (plusEnterprise?.HRTipo == "E")
                {
                    listaProductos = this.productosFullCatalogo.Where(o => o.ProductoRed == false && o.IdGlpar != "2").ToList();
                    nombreModuleAB = "RAB-ENT";
                    nombreModuleAD = "RAD-ENT";
                }                
                else
                {
                    listaProductos = this.productosFullCatalogo.Where(o => o.ProductoRed == false && o.IdGlpar != "7").ToList();
                    nombreModuleAB = "RAB";
                    nombreModuleAD = "RAD";
                }

                foreach (var item in listaProductos)
                {
                    if (item.NombreCorto != nombreModuleAB && item.NombreCorto != nombreModuleAD)
                    {
                        result.Add(new Producto() { Id = item.Id, IdGlpar = item.IdGlpar, Anio = itemAnio.ToString(), Descripcion = item.Descripcion, NombreCorto = item.NombreCorto, Activo = item.Activo });
                    }
                    else if (item.NombreCorto == nombreModuleAB && itemAnio < 2021)
                    {
                        result.Add(new Producto() { Id = item.Id, IdGlpar = item.IdGlpar, Anio = itemAnio.ToString(), Descripcion = item.Descripcion, NombreCorto = item.NombreCorto, Activo = item.Activo });
                    }
                    else if (item.NombreCorto == nombreModuleAB && itemAnio > 2020)
                    {
                        var archivoLocalAB = this.ObtenerArchivoLocal(itemAnio, item.NombreCorto);
                        if (archivoLocalAB != null)
                        {
                            result.Add(new Producto() { Id = item.Id, IdGlpar = item.IdGlpar, Anio = itemAnio.ToString(), Descripcion = item.Descripcion, NombreCorto = item.NombreCorto, Activo = item.Activo });
                        }
                    }
                    else if (item.NombreCorto == nombreModuleAD && itemAnio > 2020)
                    {
                        // AD is decided by whether AB's file exists, not AD's own.
                        var archivoLocalAB = this.ObtenerArchivoLocal(itemAnio, nombreModuleAB);
                        if (archivoLocalAB == null)
                        {
                            result.Add(new Producto() { Id = item.Id, IdGlpar = item.IdGlpar, Anio = itemAnio.ToString(), Descripcion = item.Descripcion, NombreCorto = item.NombreCorto, Activo = item.Activo });

                        }
                    }
                }
            }
            return result;
        }

        public ArchivoLocal ObtenerArchivoLocal(int itemAnio, string moduloNombreCorto)
        {
            // Each call opens a fresh connection and reads the whole year, then filters in memory.
            var archivosLocalesPorAnio = new AccessDal().ObtenerArchivoLocal(itemAnio);
            var archivoProducto = archivosLocalesPorAnio.Where(o => o.NombreCorto == moduloNombreCorto).FirstOrDefault();
            return archivoProducto;
        }

        /// <summary>
        /// Only the first row is used if the year has several.
        /// </summary>
        public PlusEnterprise ObtenerPlusEnterprise(int itemAnio)
        {
            var plusEnterprise = this.accessDal.ObtenerPlusEnterprise("HRACTUALIZACIONES", itemAnio);
            return plusEnterprise.FirstOrDefault();
        }

        /// <summary>
        /// Each tick re-reads versiones.csv and the database for both checks.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            this.VerificaHRProductosApp();
            this.VerificaHRActualizacionesApp(false);
        }
    }
}
