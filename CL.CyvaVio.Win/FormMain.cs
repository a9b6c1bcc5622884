/*
 * Runs the main window of an updater for HR products that lives mostly in the system tray. On load
 * it builds one collapsible panel per year in mainNegocio.aniosRangoCompletoList, each holding a
 * licence header, a sub-header of controls and a DataGridView of modules. Every generated control
 * gets a year-suffixed Name, which is how the later methods find it again through Controls.Find.
 * Grid buttons, the Plus/Enterprise combo and the licences link hand work to trWorkerInstancia or
 * start external programs. Worker threads report back through the public Setear methods, and
 * AppExternaCerrada_Event repaints a year when a launched program exits.
 */
using CL.CyvaVio.Bussiness;
using CL.CyvaVio.Data.Enums;
using CL.CyvaVio.Entity;
using CL.CyvaVio.Util;
using CL.CyvaVio.Win.TR_worker.Workers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using static CL.CyvaVio.Util.Util;

namespace CL.CyvaVio.Win
{
    public partial class FormMain : Form
    {
        #region Global Instance
        /// <summary>
        /// Static, so a single loading dialog is shared by the whole process. ShowCargando stores a
        /// new instance here each time it runs, and CancelCargando forwards cancellation to
        /// whichever instance is stored at that moment.
        /// </summary>
        public static FrmCargando FormCargando;
        /// <summary>
        /// Business facade behind the year range, catalogs, licence state and version lookups used
        /// across this form. It is created in the constructor, so it already exists when
        /// FormMain_Load builds the panels.
        /// </summary>
        public MainBLL mainNegocio;
        /// <summary>
        /// Worker coordinator for checks, downloads and installs. It is created in GenericosMain
        /// and recreated in GenericosMainPostAmbienteTemporal. It must exist before any grid is
        /// built, because ObtenerDescBotonAccion asks it whether installers are already downloaded.
        /// </summary>
        private TR_Worker_Main trWorkerInstancia;
        #endregion

        #region Private Fields
        /// <summary>
        /// Both setup methods reload this from ObtenerGlparAniosInstalacion.
        /// </summary>
        private Dictionary<string, bool> propAniosDic { get; set; }
        /// <summary>
        /// Both setup methods reload this from ObtenerProductosPorAnio.
        /// </summary>
        private List<Producto> propProductosPorAnioList { get; set; }

        #endregion

        #region overrides
        /// <summary>
        /// Win32 window-class style bit CS_NOCLOSE. When it is set, the system close command and
        /// the title-bar X are disabled.
        /// </summary>
        private const int CP_NOCLOSE_BUTTON = 0x200;
        protected override CreateParams CreateParams
        {
            get
            {
                var myCp = base.CreateParams;
                // ORs the no-close bit into the class style taken from the base CreateParams,
                // keeping every other style bit. Because the X is disabled, the tray menu's Close
                // item is the path out of the form.
                myCp.ClassStyle = myCp.ClassStyle | CP_NOCLOSE_BUTTON;
                return myCp;
            }
        }
        #endregion

        #region constructor
        /// <summary>
        /// The order of these steps matters. InitializeComponent must run first because
        /// EjecutarEnBandejaDeSistema configures notifyIcon, which the designer creates.
        /// mainNegocio only has to exist before Load fires.
        /// </summary>
        public FormMain()
        {
            InitializeComponent();
            // On minimise the form also hides itself, so it stays reachable only through the tray
            // icon.
            SizeChanged += new System.EventHandler(formMain_sizeEventhandler);
            // Sets the tray behaviour and the initial window state before the form is first shown.
            EjecutarEnBandejaDeSistema();
            mainNegocio = new MainBLL();
        }
        #endregion

        #region events
        private void FormMain_Load(object sender, EventArgs e)
        {
            // All data-driven setup runs on Load rather than in the constructor, after the
            // designer controls and mainNegocio are ready.
            GenericosMain();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Full first-time setup. The worker comes first because the grid builder asks it for
        /// download state. The accordion is then built once per form lifetime, and the path label
        /// and network tab are filled last.
        /// </summary>
        private void GenericosMain()
        {
            trWorkerInstancia = new TR_Worker_Main();
            propAniosDic = mainNegocio.ObtenerGlparAniosInstalacion();
            propProductosPorAnioList = mainNegocio.ObtenerProductosPorAnio();
            // Builds the per-year panels and grids. Calling it again would add more rows to
            // tlpHRmodulos, which is why the post-environment setup leaves it out.
            EstableceAccordionHRModulos();
            MostrarRutaInstalacion();
            EstableceHRModulosRed();
        }

        /// <summary>
        /// Reduced setup used by AppExternaCerrada_Event after the local environment has been set
        /// up. It recreates the worker and reloads data but leaves the existing accordion and grids
        /// in place; these are refreshed later per year through ActualizarRegistrosGrilla.
        /// </summary>
        private void GenericosMainPostAmbienteTemporal()
        {
            trWorkerInstancia = new TR_Worker_Main();
            propAniosDic = mainNegocio.ObtenerGlparAniosInstalacion();
            propProductosPorAnioList = mainNegocio.ObtenerProductosPorAnio();
            MostrarRutaInstalacion();
            EstableceHRModulosRed();
        }

        /// <summary>
        /// Fills the MODULOS RED tab. The year combo is bound first, the product list is filtered
        /// for the selected year, and the version label then shows the version read for that year
        /// and product.
        /// </summary>
        private void EstableceHRModulosRed()
        {
            // Binding selects the first year of the list, so SelectedValue below is that year. An
            // empty list would leave SelectedValue null and the ToString call would fail.
            cmbRedAnio.DataSource = mainNegocio.aniosRangoCompletoList;
            EstableceProductoAnioRed(int.Parse(cmbRedAnio.SelectedValue.ToString()));
            // Needs the product combo already bound by the previous line; otherwise SelectedValue
            // is null.
            var version = mainNegocio.TraeVersionDesdeArchivo(int.Parse(cmbRedAnio.SelectedValue.ToString()), cmbRedProductos.SelectedValue.ToString(), null, true);
            lblRedDescripcion.Text = "Version: " + version;
        }

        private void EstableceProductoAnioRed(int itemAnio)
        {
            // Years after 2020 hide products whose short name contains RAB, and earlier years hide
            // RAD. Because the test is Contains, the -ENT variants are hidden too: for 2021, RAB
            // and RAB-ENT are dropped, and for 2020, RAD and RAD-ENT are dropped.
            var productoExcluye = (itemAnio > 2020) ? "RAB" : "RAD";
            cmbRedProductos.DataSource = mainNegocio.productosInstaRed.Where(o => !o.NombreCorto.Contains(productoExcluye)).ToList();
            // The hidden value is the short name, later passed to TraeVersionDesdeArchivo and
            // btnRedDescargar_Click; Descripcion is what the user sees.
            cmbRedProductos.ValueMember = "NombreCorto";//valor oculto del combobox
            cmbRedProductos.DisplayMember = "Descripcion";//valor visible del combobox
        }

        private void EstableceAccordionHRModulos()
        {
            // Drops the designer's placeholder row styles so the generated rows size from their
            // panels.
            tlpHRmodulos.RowStyles.Clear();

            // Suspends layout while all year rows are added, so the table lays out once at
            // ResumeLayout instead of once per added control.
            tlpHRmodulos.SuspendLayout();

            foreach (var itemAnio in mainNegocio.aniosRangoCompletoList)
            {
                // Only the last year of the range starts expanded. For a range ending in 2023,
                // every earlier year shows just its header strip.
                var visiblePanelAnio = itemAnio == mainNegocio.aniosRangoCompletoList.Last();
                AddRowTlpHRModulos(itemAnio.ToString(), visiblePanelAnio);
            }

            tlpHRmodulos.ResumeLayout();
        }

        /// <summary>
        /// Builds one accordion row for a year. The four child controls are added in a fixed order
        /// (header label, sub-header panel, message label, grid), and AccordionHeader_Click relies
        /// on it by reading Controls[0] as the header and Controls[3] as the grid.
        /// </summary>
        private void AddRowTlpHRModulos(string itemAnio, bool visiblePanelAnio)
        {
            // Licence state is read once here and shared by the header colour, sub-header
            // controls, message label and grid buttons of this year.
            var anioLicenciado = mainNegocio.ObtenerEstadoLicenciado(int.Parse(itemAnio));

            Panel tlpPanelRow = AddPanelContainerRow();
            Label labelHeader = AddHeaderTLPlabel(("HR " + itemAnio), anioLicenciado);
            Panel panelSubHeader = AddPanelSubHeader(itemAnio, anioLicenciado);
            Label labelLicenciasMsg = AddLabelLicenciasMsg(itemAnio, anioLicenciado);
            DataGridView dgvHRmodulo = AddDgvHRModulos(int.Parse(itemAnio));

            tlpPanelRow.Controls.Add(labelHeader);
            tlpPanelRow.Controls.Add(panelSubHeader);
            tlpPanelRow.Controls.Add(labelLicenciasMsg);
            tlpPanelRow.Controls.Add(dgvHRmodulo);

            tlpHRmodulos.Controls.Add(tlpPanelRow, 0, (tlpHRmodulos.RowCount++));
                        
            // For the expanded year, the height of 500 is also the value AccordionHeader_Click
            // tests to decide whether a panel is open. Other years keep the height of 20 set in
            // AddPanelContainerRow, so only their header shows.
            if (visiblePanelAnio)
            {
                dgvHRmodulo.Visible = true;
                tlpPanelRow.Height = 500;//set height base panel-anios

                labelHeader.Image = Properties.Resources.up_arrow;//initial arrow img
            }
        }

        /// <summary>
        /// Creates the outer panel of a year row, collapsed to 20 pixels, and places it in the next
        /// row of tlpHRmodulos.
        /// </summary>
        private Panel AddPanelContainerRow()
        {
            var tlpPanelRow = new Panel();               
            tlpPanelRow.BackColor = Color.WhiteSmoke;
            tlpPanelRow.Dock = DockStyle.Fill;
            tlpPanelRow.Height = 20;//set height base panel-anios

            // RowCount++ yields the current count as the row index and then grows the table by
            // one, so each call appends below the previous row.
            tlpHRmodulos.Controls.Add(tlpPanelRow, 0, (tlpHRmodulos.RowCount++));
                        
            return tlpPanelRow;
        }

        /// <summary>
        /// Builds the year's control strip: year caption, licence badge, licences link,
        /// check-updates button, product caption and Plus/Enterprise combo. Each control, apart
        /// from the caption, is named with the year suffix so ActualizarUI and
        /// AppExternaCerrada_Event can locate it.
        /// </summary>
        private Panel AddPanelSubHeader(string itemAnio, bool anioLicenciado)
        {
            Panel panelSubHeader = new Panel { Text = "", Top = 30, Width = 650, Height = 75, Left = 30, BorderStyle = BorderStyle.FixedSingle, Dock = DockStyle.None };

            Label baseLbl = new Label();
            // The caption reads like "HR 2021:". It is added first to the panel, and
            // btnAbrirLicencias_Click and cmbTipoPlusEnterprise_Click recover the year by reading
            // Controls[0].Text and stripping "HR " and ":".
            baseLbl.Text = "HR " + itemAnio + ":";
            baseLbl.Font = new System.Drawing.Font("Tahoma", 8.0F, System.Drawing.FontStyle.Bold);
            baseLbl.Top = 10;
            baseLbl.Left = 10;
            baseLbl.Width = 75;

            // The name lblAnioLicenciaEstado_<year> is the anchor ActualizarUI and
            // AppExternaCerrada_Event use. From this label, Parent.Parent reaches the row panel
            // and its header label.
            Label lblLicenciaEstado = new Label
            {
                Name = "lblAnioLicenciaEstado_" + itemAnio,
                Text = anioLicenciado ? "Licenciado" : "No Licenciado",
                Font = new System.Drawing.Font("Tahoma", 8.0F, System.Drawing.FontStyle.Bold),
                Top = 8,
                Left = 90,
                Width = 140,
                TextAlign = System.Drawing.ContentAlignment.MiddleCenter,
                BackColor = anioLicenciado ? System.Drawing.Color.LightGreen : System.Drawing.Color.LightPink
            };

            // Shown only while the year is unlicensed. ActualizarUI and AppExternaCerrada_Event
            // flip its visibility when the licence state changes.
            LinkLabel lnkAbrirAppLicencia = new LinkLabel
            {
                Name = "lnkAbrirAppLicencia_" + itemAnio,
                Text = "<Abrir Licencias>" ,//link activo
                Top = 15,
                Left = 235,
                Width = 120,
                Font = new System.Drawing.Font("Tahoma", 7.0F, System.Drawing.FontStyle.Bold),
                Visible = !anioLicenciado//si no necesita ser licenciado no se mostrara
            };
            // The click handler finds the year from this link's parent panel, so the link must
            // stay inside panelSubHeader.
            lnkAbrirAppLicencia.Click += new System.EventHandler(btnAbrirLicencias_Click);
            
            // Starts a check of every module of the year. It is disabled while the year is
            // unlicensed, and its name carries the year that btnComprobarActualizaciones_Click
            // parses back.
            Button btnCheckActualizaciones = new Button
            {
                Name = "btnCheckActualizaciones_" + itemAnio,
                Text = "Comprobar Actualizaciones" ,
                Top = 17,
                Left = 420,
                Font = new System.Drawing.Font("Tahoma", 8.0F, System.Drawing.FontStyle.Bold),
                BackColor = Color.LightGray,
                Width = 210,
                Height = 40,
                Enabled = anioLicenciado,//si no esta siendo licenciado no se necesitara actualizar
            };
            btnCheckActualizaciones.Click += new System.EventHandler(btnComprobarActualizaciones_Click);

            // Reads the stored Plus/Enterprise choice for the year. HRNombreCorto gives the
            // caption text and HRTipo the initial combo index.
            var hrProductoPE = mainNegocio.ObtenerPlusEnterprise(int.Parse(itemAnio));
            Label lblHRproducto = new Label
            {
                Name = "lblHR_" + itemAnio,
                Text = "HR " + hrProductoPE.HRNombreCorto + ":",
                Font = new System.Drawing.Font("Tahoma", 8.0F, System.Drawing.FontStyle.Bold),
                Top = 40,
                Left = 10,
                Width = 70,
            };

            var cmbTipoPlusEnterprise = new ComboBox
            {
                Name = "cmbHRPlusEnterprise_" + itemAnio,
                Top = 40,
                Left = 90,
                Width = 140,
                Font = new System.Drawing.Font("Tahoma", 9.0F, System.Drawing.FontStyle.Bold),
                Height = 8,
            };

            // Index 0 is Plus and index 1 is Enterprise. cmbTipoPlusEnterprise_Click and
            // ActualizarUI rely on this order.
            cmbTipoPlusEnterprise.Items.Insert(0, "HR Plus");
            cmbTipoPlusEnterprise.Items.Insert(1, "HR Enterprise");
            // Any HRTipo that is not the PLUS character selects Enterprise, including an empty or
            // unknown value.
            cmbTipoPlusEnterprise.SelectedIndex = (hrProductoPE.HRTipo == ((char)TipoProductoPlusEnterprise.PLUS).ToString()) ? 0 : 1;
            cmbTipoPlusEnterprise.Enabled = anioLicenciado;
            // SelectionChangeCommitted fires only on user changes, so the programmatic
            // SelectedIndex assignments here and in ActualizarUI do not start the uninstall flow.
            cmbTipoPlusEnterprise.SelectionChangeCommitted += new System.EventHandler(cmbTipoPlusEnterprise_Click);

            panelSubHeader.Controls.Add(baseLbl);
            panelSubHeader.Controls.Add(lblLicenciaEstado);
            panelSubHeader.Controls.Add(lnkAbrirAppLicencia);
            panelSubHeader.Controls.Add(btnCheckActualizaciones);
            panelSubHeader.Controls.Add(lblHRproducto);
            panelSubHeader.Controls.Add(cmbTipoPlusEnterprise);

            return panelSubHeader;
        }

        /// <summary>
        /// Builds the warning line about automatic updates in past years. It is visible only when
        /// the year is unlicensed and is not the last year of the range; for a range ending in
        /// 2023, an unlicensed 2022 shows it and an unlicensed 2023 does not.
        /// </summary>
        private Label AddLabelLicenciasMsg(string itemAnio, bool anioLicenciado)
        {
            var comprobacionEnAnioActual = mainNegocio.aniosRangoCompletoList.Last() == int.Parse(itemAnio);

            Label lblHRLicenciamiento = new Label
            {
                Name = "lblLicenciaMsg_" + itemAnio,
                Text = "Mensaje: En años anteriores no se realizan actualizaciones automaticas si no cuenta con licencia activa!",
                Font = new System.Drawing.Font("Tahoma", 8.0F, System.Drawing.FontStyle.Italic),
                Width = 650,
                Top = 105,
                Left = 30,
                Visible = !anioLicenciado && !comprobacionEnAnioActual //solo mostrara en años anteriores
            };

            return lblHRLicenciamiento;
        }

        private Label AddHeaderTLPlabel(string text, bool anioLicenciado)
        {
            // The name is the text with "HR" removed, so "HR 2021" gives "lblHeader_ 2021",
            // keeping the space.
            Label tlpHRmodulosLabel = new Label { Name = "lblHeader_" + text.Replace("HR", ""), AutoSize = false };
            tlpHRmodulosLabel.BackColor = anioLicenciado ? Color.LightGreen : Color.LightPink;
            tlpHRmodulosLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tlpHRmodulosLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            tlpHRmodulosLabel.Dock = DockStyle.Top;
            tlpHRmodulosLabel.Text = text;
            tlpHRmodulosLabel.Font = new System.Drawing.Font("Tahoma", 8.0F, System.Drawing.FontStyle.Bold);
            // Every header starts with the down arrow. AddRowTlpHRModulos switches the expanded
            // year to the up arrow, and AccordionHeader_Click swaps them on each toggle.
            tlpHRmodulosLabel.Image = global::CL.CyvaVio.Win.Properties.Resources.down_arrow;
            tlpHRmodulosLabel.Click += new System.EventHandler(AccordionHeader_Click);

            return tlpHRmodulosLabel;
        }

        /// <summary>
        /// Builds the module grid for a year, named dgvHRmodulo_&lt;year&gt;. Each catalog product
        /// takes three consecutive rows: a main row with its short name in hidden column 0, a row
        /// for the progress bar and installed version, and a row for the available version.
        /// </summary>
        private DataGridView AddDgvHRModulos(int itemAnio)
        {
            DataGridView dgvHRmodulo = new DataGridView { Name = "dgvHRmodulo_" + itemAnio};
            
            // Column 0 is hidden and holds the short name used as the row key. Columns 1 and 2
            // show the description and the coloured status, column 3 is a spacer, and column 4 is
            // the action button.
            dgvHRmodulo.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = null, ReadOnly = true, Visible = false });
            dgvHRmodulo.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = null, Width = 170, ReadOnly = true });
            dgvHRmodulo.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = null, Width = 250, ReadOnly = true });
            dgvHRmodulo.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = null, Width = 25, ReadOnly = true });
            // Because column 4 is a button column, every new cell in it starts as a button cell.
            // Dgv_EstableceFormatoEstilo later swaps the two helper rows' cells for text cells.
            dgvHRmodulo.Columns.Add(new DataGridViewDisableButtonColumn() { HeaderText = null, Width = 180, ReadOnly = true });

            var anioLicenciado = mainNegocio.ObtenerEstadoLicenciado(itemAnio);

            // Anio is stored as text and parsed for the comparison, so a non-numeric Anio throws
            // FormatException here.
            foreach (Producto item in mainNegocio.productosAnioCatalogo.Where(o => int.Parse(o.Anio) == itemAnio).ToList())
            {
                var moduloEstado = mainNegocio.ObtenerEstadoDescripcion(itemAnio, item.Descripcion, anioLicenciado);
                var btnEstado = mainNegocio.ObtenerProductoEstado(itemAnio, item.Descripcion, anioLicenciado);
                var btnDescripcion = ObtenerDescBotonAccion(btnEstado, itemAnio, item.NombreCorto, anioLicenciado);

                // Main row of the product. Cell 4 temporarily holds the button text chosen by
                // ObtenerDescBotonAccion; SetearFormatoBotonAccion later converts it into the real
                // button or text cell.
                dgvHRmodulo.Rows.Add(new object[] { item.NombreCorto, item.Descripcion, moduloEstado, string.Empty, btnDescripcion });
                dgvHRmodulo.Rows.Add(new object[] { null, "", null, null, null });//celdallena tiene que validar true
                dgvHRmodulo.Rows.Add();//celda vacia evalua como false 
            }

            // Styling must come after the rows exist, because it walks them and writes into the
            // two rows following each product.
            Dgv_EstableceFormatoEstilo(dgvHRmodulo, anioLicenciado);

            return dgvHRmodulo;
        }

        /// <summary>
        /// Styles the grid and each product row with its two helper rows. Product rows are found by
        /// a non-null column 0; helper rows are reached at Index + 1 and Index + 2, which holds
        /// because AddDgvHRModulos always adds the three rows together.
        /// </summary>
        private void Dgv_EstableceFormatoEstilo(DataGridView dgvHRmodulo, bool anioLicenciado)
        {
            dgvHRmodulo.Top = 125;
            dgvHRmodulo.Left = 30;
            dgvHRmodulo.Height = 380;
            dgvHRmodulo.Width = 650;
            dgvHRmodulo.BackgroundColor = SystemColors.Control; ;
            dgvHRmodulo.GridColor = SystemColors.Control;
            dgvHRmodulo.BorderStyle = BorderStyle.None;
            dgvHRmodulo.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            dgvHRmodulo.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgvHRmodulo.ColumnHeadersVisible = false;
            dgvHRmodulo.RowHeadersVisible = false;
            // Also removes the placeholder new row, so no blank editable row follows the last
            // product's helper rows.
            dgvHRmodulo.AllowUserToAddRows = false;
            dgvHRmodulo.AllowUserToResizeColumns = false;
            dgvHRmodulo.AllowUserToResizeRows = false;
            // Every button click in this grid goes to DgvHRmodulos_ButtonClick, which reads the
            // year back from the grid's name.
            dgvHRmodulo.CellContentClick += new DataGridViewCellEventHandler(DgvHRmodulos_ButtonClick);

            // The year is recovered from the name given in AddDgvHRModulos, e.g.
            // "dgvHRmodulo_2021" gives 2021.
            var itemAnio = int.Parse(dgvHRmodulo.Name.Replace("dgvHRmodulo_", "")); ;
            // ToList takes a snapshot of the product rows before the loop starts replacing cells.
            foreach (DataGridViewRow item in dgvHRmodulo.Rows.Cast<DataGridViewRow>().Where(r => r.Cells[0].Value != null).ToList())
            {
                var moduloNombreCorto = item.Cells[0].Value.ToString();
                item.Height = 35;
                item.Cells[1].Style = new DataGridViewCellStyle()
                {
                    BackColor = SystemColors.Control,
                    Font = new System.Drawing.Font("Tahoma", 8.0F, System.Drawing.FontStyle.Bold),
                    SelectionBackColor = SystemColors.Control,
                    Alignment = DataGridViewContentAlignment.MiddleCenter,
                    SelectionForeColor = System.Drawing.Color.Black
                };
                // Background and selection colours both come from the status text, so selecting
                // the cell does not hide the status colour.
                item.Cells[2].Style = new DataGridViewCellStyle()
                {
                    BackColor = Util.Util.ObtieneColor(item.Cells[2].Value.ToString()),
                    Font = new System.Drawing.Font("Tahoma", 8.0F, System.Drawing.FontStyle.Bold),
                    ForeColor = System.Drawing.Color.Black,
                    SelectionBackColor = Util.Util.ObtieneColor(item.Cells[2].Value.ToString()),
                    Alignment = DataGridViewContentAlignment.MiddleCenter,
                    SelectionForeColor = System.Drawing.Color.Black
                };
                item.Cells[2].ToolTipText = Util.Util.ObtieneModuloToolTip(item.Cells[2].Value.ToString());
                item.Cells[3].Style = new DataGridViewCellStyle()
                {
                    BackColor = SystemColors.Control,
                    SelectionBackColor = SystemColors.Control,
                    SelectionForeColor = SystemColors.Control
                };
                // Turns the placeholder text in cell 4 into a button, or into a grey empty text
                // cell when no action applies.
                SetearFormatoBotonAccion(item, item.Cells[4].Value.ToString(), anioLicenciado);

                string modVersionInstalada, modVersionDisponible;
                // Reads the installed and available version texts shown in the two helper rows
                // below.
                ObtenerLabelVersion(itemAnio, moduloNombreCorto, anioLicenciado, out modVersionInstalada, out modVersionDisponible);

                // Label de la version instalada
                dgvHRmodulo.Rows[item.Index + 1].Height = 20;
                dgvHRmodulo.Rows[item.Index + 1].Cells[1].Style = new DataGridViewCellStyle()
                {
                    BackColor = SystemColors.Control,
                    SelectionBackColor = SystemColors.Control
                };
                dgvHRmodulo.Rows[item.Index + 1].Cells[2].Style = new DataGridViewCellStyle()
                {
                    BackColor = SystemColors.Control,
                    SelectionBackColor = SystemColors.Control
                };
                dgvHRmodulo.Rows[item.Index + 1].Cells[3].Style = new DataGridViewCellStyle()
                {
                    BackColor = SystemColors.Control,
                    SelectionBackColor = SystemColors.Control
                };
                // Replaces the default button cell with a text cell so the installed version shows
                // as plain text; DgvHRmodulos_ButtonClick ignores cells that are not
                // DataGridViewDisableButtonCell.
                dgvHRmodulo.Rows[item.Index + 1].Cells[4] = new DataGridViewTextBoxCell();
                dgvHRmodulo.Rows[item.Index + 1].Cells[4].Value = modVersionInstalada;
                dgvHRmodulo.Rows[item.Index + 1].Cells[4].Style = new DataGridViewCellStyle()
                {
                    BackColor = SystemColors.Control,
                    ForeColor = System.Drawing.Color.Black,
                    SelectionForeColor = System.Drawing.Color.Black,
                    SelectionBackColor = SystemColors.Control,
                    Alignment = DataGridViewContentAlignment.MiddleLeft,
                    Font = new System.Drawing.Font("Tahoma", 7.0F, System.Drawing.FontStyle.Italic)
                };
                // Label de la version que requiere instalado
                dgvHRmodulo.Rows[item.Index + 2].Height = 20;
                dgvHRmodulo.Rows[item.Index + 2].Cells[1].Style = new DataGridViewCellStyle()
                {
                    BackColor = SystemColors.Control,
                    SelectionBackColor = SystemColors.Control
                };
                dgvHRmodulo.Rows[item.Index + 2].Cells[2].Style = new DataGridViewCellStyle()
                {
                    BackColor = SystemColors.Control,
                    SelectionBackColor = SystemColors.Control
                };
                dgvHRmodulo.Rows[item.Index + 2].Cells[3].Style = new DataGridViewCellStyle()
                {
                    BackColor = SystemColors.Control,
                    SelectionBackColor = SystemColors.Control
                };
                // Same swap for the available-version row. SetearLabelVersion later writes new
                // text into these cells at Index + 2.
                dgvHRmodulo.Rows[item.Index + 2].Cells[4] = new DataGridViewTextBoxCell();
                dgvHRmodulo.Rows[item.Index + 2].Cells[4].Value = modVersionDisponible;
                dgvHRmodulo.Rows[item.Index + 2].Cells[4].Style = new DataGridViewCellStyle()
                {
                    BackColor = SystemColors.Control,
                    ForeColor = System.Drawing.Color.Black,
                    SelectionForeColor = System.Drawing.Color.Black,
                    SelectionBackColor = SystemColors.Control,
                    Alignment = DataGridViewContentAlignment.MiddleLeft,
                    Font = new System.Drawing.Font("Tahoma", 7.0F, System.Drawing.FontStyle.Italic)
                };
            }
        }

        /// <summary>
        /// Shows the installation path. A path containing "Temp" is treated as not yet chosen and
        /// shows a placeholder. It can be called from other threads, so it then posts the update
        /// with BeginInvoke.
        /// </summary>
        public void MostrarRutaInstalacion()
        {
            if (labelRutaInstalacion.InvokeRequired)
            {
                labelRutaInstalacion.BeginInvoke(new Action(() =>
                    labelRutaInstalacion.Text = Util.Util.RutaInstalacionHR.Contains("Temp") ? "Ruta aún no definida..." : Util.Util.RutaInstalacionHR
                ));
            }
            else
            {
                labelRutaInstalacion.Text = Util.Util.RutaInstalacionHR.Contains("Temp") ? "Ruta aún no definida..." : Util.Util.RutaInstalacionHR;
            }
        }

        /// <summary>
        /// Stamps the current local time on the information tab. From another thread the update is
        /// posted without waiting; on the UI thread it is set directly.
        /// </summary>
        public void MostrarHoraEjecucion()
        {

            if (lblHoraActualizacionAutomatica.InvokeRequired)
            {
                lblHoraActualizacionAutomatica.BeginInvoke(new Action(() =>
                     lblHoraActualizacionAutomatica.Text = DateTime.Now.ToString("dd/MM/yyy HH:mm")
                ));
            }
            else
            {
                lblHoraActualizacionAutomatica.Text = DateTime.Now.ToString("dd/MM/yyy HH:mm");
            }
        }

        /// <summary>
        /// Sets a module's download percentage in the progress cell at row Index + 1, column 2.
        /// SetearBarraProgresoVisible(true) must have run first so that cell is a
        /// DataGridViewProgressCell.
        /// </summary>
        public void SetearBarraProgresoValor(string anio, string moduloNombreCorto, int porcentajeProgreso, string versionTooltip = null)
        {
            // Invoke runs the same call on the UI thread and blocks the worker until it finishes,
            // so updates arrive in order.
            if (InvokeRequired) { Invoke(new Action(() => SetearBarraProgresoValor(anio, moduloNombreCorto, porcentajeProgreso, versionTooltip))); return; } //los workers llaman desde otros hilos
            // Controls.Find searches all nested controls by name. If no grid exists for that year,
            // FirstOrDefault returns null and the next line throws.
            var dgvHRmodulo = ((DataGridView)this.Controls.Find("dgvHRmodulo_" + anio, true).FirstOrDefault());
            // Finds the module's main row by its short name in hidden column 0. First throws if
            // the module is not in this grid.
            var rowIndex = dgvHRmodulo.Rows.Cast<DataGridViewRow>().Where(r => r.Cells[0].Value != null && r.Cells[0].Value.ToString().Equals(moduloNombreCorto)).First().Index;

            dgvHRmodulo.Rows[rowIndex + 1].Cells[2].Value = porcentajeProgreso;
            if (versionTooltip != null)
            {
                dgvHRmodulo.Rows[rowIndex + 1].Cells[2].ToolTipText = versionTooltip;
            }
        }

        public void SetearBarraProgresoModuloRedValor(int porcentajeProgreso)
        {
            if (InvokeRequired) { Invoke(new Action(() => SetearBarraProgresoModuloRedValor(porcentajeProgreso))); return; } //los workers llaman desde otros hilos
            // The ProgressBar keeps its default range of 0 to 100, and a value outside it throws
            // ArgumentOutOfRangeException.
            progressBarModuloRed.Value = porcentajeProgreso;
        }

        /// <summary>
        /// Switches a module's helper row between progress mode and blank mode. Showing it puts a
        /// caption in column 1 and a new DataGridViewProgressCell at 0 in column 2; hiding it
        /// restores a blank text cell.
        /// </summary>
        public void SetearBarraProgresoVisible(int anio, string moduloNombreCorto, bool visible)
        {
            if (InvokeRequired) { Invoke(new Action(() => SetearBarraProgresoVisible(anio, moduloNombreCorto, visible))); return; } //los workers llaman desde otros hilos
            var dgvHRmodulo = ((DataGridView)this.Controls.Find("dgvHRmodulo_" + anio.ToString(), true).FirstOrDefault());
            var rowIndex = dgvHRmodulo.Rows.Cast<DataGridViewRow>().Where(r => r.Cells[0].Value != null && r.Cells[0].Value.ToString().Equals(moduloNombreCorto)).First().Index;
            if (visible)
            {
                dgvHRmodulo.Rows[rowIndex + 1].Cells[1].Value = "Progreso Descarga:    ";
                dgvHRmodulo.Rows[rowIndex + 1].Cells[1].Style = new DataGridViewCellStyle()
                {
                    BackColor = SystemColors.Control,
                    SelectionBackColor = SystemColors.Control,
                    Alignment = DataGridViewContentAlignment.MiddleRight,
                    Font = new System.Drawing.Font("Tahoma", 7.0F, System.Drawing.FontStyle.Italic),
                    SelectionForeColor = System.Drawing.Color.Black
                };
                // Swapping the cell type is what lets SetearBarraProgresoValor write an int
                // percentage that draws as a bar.
                dgvHRmodulo.Rows[rowIndex + 1].Cells[2] = new DataGridViewProgressCell();
                dgvHRmodulo.Rows[rowIndex + 1].Cells[2].Style = new DataGridViewCellStyle()
                {
                    BackColor = SystemColors.ControlLight,
                    SelectionBackColor = SystemColors.ControlLight,
                    Alignment = DataGridViewContentAlignment.MiddleRight,
                    Font = new System.Drawing.Font("Tahoma", 7.0F, System.Drawing.FontStyle.Italic)
                };
                dgvHRmodulo.Rows[rowIndex + 1].Cells[2].Value = 0;
                dgvHRmodulo.Rows[rowIndex + 1].Cells[2].ToolTipText = "";
            }
            else
            {
                dgvHRmodulo.Rows[rowIndex + 1].Cells[1].Value = "";
                dgvHRmodulo.Rows[rowIndex + 1].Cells[1].Style = new DataGridViewCellStyle()
                {
                    BackColor = SystemColors.Control,
                    SelectionBackColor = SystemColors.Control,
                };
                // Replacing the cell also drops the last percentage and tooltip, so a later show
                // starts from 0.
                dgvHRmodulo.Rows[rowIndex + 1].Cells[2] = new DataGridViewTextBoxCell();
                dgvHRmodulo.Rows[rowIndex + 1].Cells[2].Style = new DataGridViewCellStyle()
                {
                    BackColor = SystemColors.Control,
                    SelectionBackColor = SystemColors.Control
                };
            }
        }

        /// <summary>
        /// Writes installed and available version texts into column 4 of the module's two helper
        /// rows. Null or empty arguments leave the current text unchanged.
        /// </summary>
        public void SetearLabelVersion(string anio, string moduloNombreCorto, string versionInstalada, string versionDisponible)
        {
            if (InvokeRequired) { Invoke(new Action(() => SetearLabelVersion(anio, moduloNombreCorto, versionInstalada, versionDisponible))); return; } //los workers llaman desde otros hilos
            var dgvHRmodulo = ((DataGridView)this.Controls.Find("dgvHRmodulo_" + anio, true).FirstOrDefault());

            // Any exception, such as First finding no matching row or the grid lookup returning
            // null, is caught and ignored, and the grid stays as it was.
            try
            {
                var rowIndex = dgvHRmodulo.Rows.Cast<DataGridViewRow>().Where(r => r.Cells[0].Value != null && r.Cells[0].Value.ToString().Equals(moduloNombreCorto)).First().Index;

                if (!string.IsNullOrEmpty(versionInstalada))
                {
                    dgvHRmodulo.Rows[rowIndex + 1].Cells[4].Value = versionInstalada;
                }
                if (!string.IsNullOrEmpty(versionDisponible))
                {
                    dgvHRmodulo.Rows[rowIndex + 2].Cells[4].Value = versionDisponible;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Enables or disables the year's Plus/Enterprise combo, but only when the module name
        /// contains RAB or RAD; calls for other modules do nothing.
        /// </summary>
        public void SetearComboPlusEnterpriseEnabled(string itemAnio, string moduloNombreCorto, bool enabled)
        {                        
            if (moduloNombreCorto.Contains("RAB") || moduloNombreCorto.Contains("RAD"))
            {
                try
                {
                    var comboPlusEnterprise = ((ComboBox)this.Controls.Find("cmbHRPlusEnterprise_" + itemAnio, true).FirstOrDefault());
                    // It uses BeginInvoke on the combo rather than the form-level Invoke used
                    // elsewhere, so the worker does not wait for the change.
                    if (comboPlusEnterprise.InvokeRequired)
                    {
                        comboPlusEnterprise.BeginInvoke(new Action(() =>
                        {
                            comboPlusEnterprise.Enabled = enabled;
                        }
                        ));
                    }
                    else
                    {
                        comboPlusEnterprise.Enabled = enabled;
                    }                    
                }
                catch (Exception)
                {
                }
            }
        }
        #region Versiones

        /// <summary>
        /// Thin pass-through to mainNegocio.ObtenerVersion; both out values come straight from the
        /// business layer.
        /// </summary>
        public void ObtenerLabelVersion(int anio, string moduloNombreCorto, bool anioLicenciado,
            out string versionInstalada, out string versionDisponible)
        {
            mainNegocio.ObtenerVersion(anio, moduloNombreCorto, anioLicenciado,
             out versionInstalada, out versionDisponible);
        }
        #endregion Versiones

        /// <summary>
        /// Sets a module's status from a numeric code. The code is turned into its description, and
        /// the description drives the text, the tooltip and both background colours.
        /// </summary>
        public void SetearModuloEstado(string anio, string moduloNombreCorto, short moduloEstado)
        {
            if (InvokeRequired) { Invoke(new Action(() => SetearModuloEstado(anio, moduloNombreCorto, moduloEstado))); return; } //los workers llaman desde otros hilos
            var moduloEstadoDesc = mainNegocio.ObtenerEstadoDescripcion(moduloEstado);
            var dgvHRmodulo = ((DataGridView)this.Controls.Find("dgvHRmodulo_" + anio, true).FirstOrDefault());
            var rowIndex = dgvHRmodulo.Rows.Cast<DataGridViewRow>().Where(r => r.Cells[0].Value != null && r.Cells[0].Value.ToString().Equals(moduloNombreCorto)).First().Index;

            dgvHRmodulo.Rows[rowIndex].Cells[2].Value = moduloEstadoDesc;
            dgvHRmodulo.Rows[rowIndex].Cells[2].ToolTipText = Util.Util.ObtieneModuloToolTip(moduloEstadoDesc);
            dgvHRmodulo.Rows[rowIndex].Cells[2].Style = new DataGridViewCellStyle()
            {
                BackColor = Util.Util.ObtieneColor(moduloEstadoDesc),
                Font = new System.Drawing.Font("Tahoma", 8.0F, System.Drawing.FontStyle.Bold),
                ForeColor = System.Drawing.Color.Black,
                SelectionBackColor = Util.Util.ObtieneColor(moduloEstadoDesc),
                Alignment = DataGridViewContentAlignment.MiddleCenter,
                SelectionForeColor = System.Drawing.Color.Black
            };
        }

        /// <summary>
        /// Worker completion hook for a module's action button. It runs only when column 4 holds a
        /// DataGridViewDisableButtonCell and the call comes from a worker; otherwise it does
        /// nothing.
        /// </summary>
        public void SetearMensajesUIFinProceso(int anio, string moduloNombreCorto, int estadoWorker, bool finProceso, bool desdeProcesoWorker = true)
        {            
            if (InvokeRequired) { Invoke(new Action(() => SetearMensajesUIFinProceso(anio, moduloNombreCorto, estadoWorker, finProceso, desdeProcesoWorker))); return; } //los workers llaman desde otros hilos
            var dgvHRmodulo = ((DataGridView)this.Controls.Find("dgvHRmodulo_" + anio.ToString(), true).FirstOrDefault());
            var row = dgvHRmodulo.Rows.Cast<DataGridViewRow>().Where(r => r.Cells[0].Value != null && r.Cells[0].Value.ToString().Equals(moduloNombreCorto)).First();

            if (row.Cells[4] is DataGridViewDisableButtonCell)
            {
                var btnCell = (DataGridViewDisableButtonCell)row.Cells[4];

                // With desdeProcesoWorker false the method returns without changes.
                if (desdeProcesoWorker)
                {
                    switch (estadoWorker)
                    {
                        // End of a check. A disabled button is re-enabled. If the button still
                        // reads Comprobar, nothing new was found; any other text means a worker
                        // relabelled it, for instance to Instalar.
                        case (int)TareaWorker.Comprobando:

                            if (!btnCell.Enabled && finProceso)
                            {
                                btnCell.Enabled = true;
                                btnCell.Selected = true;

                                if (btnCell.Value.ToString() == "Comprobar")
                                {
                                    AutoClosingMessageBox.Show("Verificación completada sin cambios!", "Información (mensaje se cerrara: 5 segundos...)", 7000, MessageBoxIcon.Information);
                                }
                                else
                                {
                                    AutoClosingMessageBox.Show("Version disponible procesada!", "Información (mensaje se cerrara: 5 segundos...)", 7000, MessageBoxIcon.Information);
                                }
                            }
                            break;
                        case (int)TareaWorker.Descargando:
                            break;
                        // Completion of a network-tab download. The product is looked up in the
                        // full catalog for its description, and First throws if the short name is
                        // not there.
                        case (int)TareaWorker.DescargaBeta:
                            //Panel para descarga producto Red - Beta                            
                            var producto = mainNegocio.productosFullCatalogo.Where(o => o.NombreCorto == moduloNombreCorto).First();
                            AutoClosingMessageBox.Show($"Descarga completada para el producto: { anio} - {producto.Descripcion}", "Información (mensaje se cerrara: 5 segundos...)", 4000, MessageBoxIcon.Information);
                            break;
                        case (int)TareaWorker.AlertaModuloVersionDesactualizada:
                            break;
                        // End of an install. The button is re-enabled, and a label still reading
                        // Actualizar is reported as finished with no changes.
                        case (int)TareaWorker.Instalando:

                            if (!btnCell.Enabled && finProceso)
                            {
                                btnCell.Enabled = true;
                                btnCell.Selected = true;

                                if (btnCell.Value.ToString() == "Actualizar")
                                {
                                    AutoClosingMessageBox.Show("Verificación completada sin cambios!", "Información (mensaje se cerrara: 5 segundos...)", 7000, MessageBoxIcon.Information);
                                }
                                else
                                {
                                    AutoClosingMessageBox.Show("Actualizacion completada!", "Información (mensaje se cerrara: 5 segundos...)", 7000, MessageBoxIcon.Information);
                                }
                            }
                            break;
                        // Install in progress: the button is locked while the worker reports that
                        // it has not finished.
                        case (int)TareaWorker.Instalado:

                            //Panel para instalacion en progreso
                            if (btnCell.Enabled && !finProceso)
                            {
                                btnCell.Enabled = false;
                                btnCell.Selected = true;
                            }

                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Completion callback for the network-tab download. It resets the bar, re-enables the
        /// button disabled in btnRedDescargar_Click, shows a notice and opens the destination
        /// folder.
        /// </summary>
        public void SetearMensajeFinDescargaModuloRed()
        {
            if (InvokeRequired) { Invoke(new Action(() => SetearMensajeFinDescargaModuloRed())); return; } //los workers llaman desde otros hilos
            progressBarModuloRed.Value = 0; ;
            btnRedDescargar.Enabled = true;
            // Built by plain concatenation, so RutaInstalacionHR must end with a directory
            // separator.
            var path = Util.Util.RutaInstalacionHR + "HRACTUALIZACIONES" + "\\INSTALLERS\\INSTARED\\";
            AutoClosingMessageBox.Show("Descarga completada!\r\rEs necesario copiar el archivo descargado y ejecutar en el ambiente cliente para que funcione correctamente.", "Información (mensaje se cerrara: 15 segundos...)", 12000, MessageBoxIcon.Information);
            // UseShellExecute with the open verb makes the shell open the folder in the file
            // browser instead of treating it as a program.
            Process.Start(new ProcessStartInfo() { FileName = path, UseShellExecute = true, Verb = "open" }); //abre carpeta de destino
        }

        /// <summary>
        /// Failure callback for the network-tab download. It resets the bar and re-enables the
        /// button so the user can retry.
        /// </summary>
        public void SetearMensajeErrorDescargaModuloRed()
        {
            if (InvokeRequired) { Invoke(new Action(() => SetearMensajeErrorDescargaModuloRed())); return; } //los workers llaman desde otros hilos
            progressBarModuloRed.Value = 0;
            btnRedDescargar.Enabled = true;
            AutoClosingMessageBox.Show("Error en la descarga, porfavor itente mas tarde!", "Información (mensaje se cerrara: 5 segundos...)", 4000, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Rebuilds a module's action cell from a numeric button state sent by a worker. Each
        /// button state recreates cell 4 as a fresh button cell with label, tooltip and style;
        /// Desactivado turns it into a grey text cell.
        /// </summary>
        public void SetearBotonAccionFormato(string anio, string moduloNombreCorto, short botonAccion)
        {
            if (InvokeRequired) { Invoke(new Action(() => SetearBotonAccionFormato(anio, moduloNombreCorto, botonAccion))); return; } //los workers llaman desde otros hilos
            var dgvHRmodulo = ((DataGridView)this.Controls.Find("dgvHRmodulo_" + anio, true).FirstOrDefault());
            var row = dgvHRmodulo.Rows.Cast<DataGridViewRow>().Where(r => r.Cells[0].Value != null && r.Cells[0].Value.ToString().Equals(moduloNombreCorto)).First();

            var anioLicenciado = mainNegocio.ObtenerEstadoLicenciado(int.Parse(anio));
            // Actualizar is allowed only for licensed years; for an unlicensed year it becomes
            // Desactivado. Every other state passes through unchanged.
            botonAccion = (botonAccion == (short)EstadoBoton.Actualizar)? ((anioLicenciado)? botonAccion : (short)EstadoBoton.Desactivado): botonAccion;

            switch (botonAccion)
            {
                case (short)EstadoBoton.Instalar:
                    row.Cells[4] = new DataGridViewDisableButtonCell();
                    row.Cells[4].Value = "Instalar";
                    row.Cells[4].ToolTipText = Util.Util.ObtieneBotonToolTip("Instalar");
                    row.Cells[4].Style = new DataGridViewCellStyle()
                    {
                        BackColor = SystemColors.Control,
                        SelectionBackColor = SystemColors.Control,
                        Font = new System.Drawing.Font("Tahoma", 8.0F, System.Drawing.FontStyle.Bold)
                    };
                    break;
                case (short)EstadoBoton.Actualizar:
                    row.Cells[4] = new DataGridViewDisableButtonCell();
                    row.Cells[4].Value = "Actualizar";
                    row.Cells[4].ToolTipText = Util.Util.ObtieneBotonToolTip("Actualizar");
                    row.Cells[4].Style = new DataGridViewCellStyle()
                    {
                        BackColor = SystemColors.Control,
                        SelectionBackColor = SystemColors.Control,
                        Font = new System.Drawing.Font("Tahoma", 8.0F, System.Drawing.FontStyle.Bold)
                    };
                    break;
                case (short)EstadoBoton.Comprobar:
                    row.Cells[4] = new DataGridViewDisableButtonCell();
                    row.Cells[4].Value = "Comprobar";
                    row.Cells[4].ToolTipText = Util.Util.ObtieneBotonToolTip("Comprobar");
                    row.Cells[4].Style = new DataGridViewCellStyle()
                    {
                        BackColor = SystemColors.Control,
                        SelectionBackColor = SystemColors.Control,
                        Font = new System.Drawing.Font("Tahoma", 8.0F, System.Drawing.FontStyle.Bold)
                    };
                    break;
                // Licencia leaves the current cell exactly as it is.
                case (short)EstadoBoton.Licencia:         
                    break;
                case (short)EstadoBoton.Desactivado:
                    row.Cells[4] = new DataGridViewTextBoxCell();
                    row.Cells[4].Value = "";
                    row.Cells[4].ToolTipText = Util.Util.ObtieneBotonToolTip("");
                    row.Cells[4].Style = new DataGridViewCellStyle()
                    {
                        BackColor = System.Drawing.Color.LightGray,
                        SelectionBackColor = System.Drawing.Color.LightGray,
                        Font = new System.Drawing.Font("Tahoma", 8.0F, System.Drawing.FontStyle.Bold)
                    };
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Text-driven counterpart of SetearBotonAccionFormato, used while building and refreshing
        /// grids. An empty string gives a grey, non-clickable text cell.
        /// </summary>
        public void SetearFormatoBotonAccion(DataGridViewRow row, string btnDescripcion, bool anioLicenciado)
        {
            // Actualizar becomes the empty label when the year is unlicensed, so it falls into the
            // disabled case below.
            btnDescripcion = (btnDescripcion == "Actualizar") ? ((anioLicenciado)? btnDescripcion : "") : btnDescripcion;

            switch (btnDescripcion)
            {
                case "Instalar":
                    row.Cells[4] = new DataGridViewDisableButtonCell();
                    row.Cells[4].Value = "Instalar";
                    row.Cells[4].ToolTipText = Util.Util.ObtieneBotonToolTip("Instalar");
                    row.Cells[4].Style = new DataGridViewCellStyle()
                    {
                        BackColor = SystemColors.Control,
                        SelectionBackColor = SystemColors.Control,
                        Font = new System.Drawing.Font("Tahoma", 8.0F, System.Drawing.FontStyle.Bold)
                    };
                    break;
                case "":
                    row.Cells[4] = new DataGridViewTextBoxCell();
                    row.Cells[4].Value = "";
                    row.Cells[4].ToolTipText = Util.Util.ObtieneBotonToolTip("");
                    row.Cells[4].Style = new DataGridViewCellStyle()
                    {
                        BackColor = System.Drawing.Color.LightGray,
                        SelectionBackColor = System.Drawing.Color.LightGray,
                        Font = new System.Drawing.Font("Tahoma", 8.0F, System.Drawing.FontStyle.Bold)
                    };
                    break;
                case "Actualizar":
                    row.Cells[4] = new DataGridViewDisableButtonCell();
                    row.Cells[4].Value = "Actualizar";
                    row.Cells[4].ToolTipText = Util.Util.ObtieneBotonToolTip("Actualizar");
                    row.Cells[4].Style = new DataGridViewCellStyle()
                    {
                        BackColor = SystemColors.Control,
                        SelectionBackColor = SystemColors.Control,
                        Font = new System.Drawing.Font("Tahoma", 8.0F, System.Drawing.FontStyle.Bold)
                    };
                    break;
                case "Comprobar":
                    row.Cells[4] = new DataGridViewDisableButtonCell();
                    row.Cells[4].Value = "Comprobar";
                    row.Cells[4].ToolTipText = Util.Util.ObtieneBotonToolTip("Comprobar");
                    row.Cells[4].Style = new DataGridViewCellStyle()
                    {
                        BackColor = SystemColors.Control,
                        SelectionBackColor = SystemColors.Control,
                        Font = new System.Drawing.Font("Tahoma", 8.0F, System.Drawing.FontStyle.Bold)
                    };
                    break;
                // Any other text leaves cell 4 untouched, including a placeholder string still
                // sitting there.
                default:
                    break;
            }

        }

        /// <summary>
        /// Chooses the action label for a module from its status code and the downloads the worker
        /// already holds. It returns Instalar, Actualizar, Comprobar or an empty string; the empty
        /// string renders as a disabled cell.
        /// </summary>
        public string ObtenerDescBotonAccion(short moduloEstado, int itemAnio, string moduloNombreCorto, bool anioLicenciado)
        {
            string btnDescripcion = string.Empty;
            switch (moduloEstado)
            {
                // For an installed module, a downloaded Master installer means the next click
                // installs it; otherwise the button offers a check.
                case (short)EstadoModulo.Instalado://si version master descargada se instalara en accion
                    var actualizacionesDescargadas = trWorkerInstancia.TieneActualizacionDescargada(itemAnio, moduloNombreCorto, ((char)TipoActualizacion.Master).ToString(), true);
                    btnDescripcion = (actualizacionesDescargadas) ? "Instalar" : "Comprobar";
                    break;
                case (short)EstadoModulo.LicenciaPendiente:
                    btnDescripcion = "";
                    break;
                case (short)EstadoModulo.Actualiza:
                    var tieneMasterEnDescargaCompleta = trWorkerInstancia.TieneMasterParaInstalarEnModuloDesactualizado(itemAnio, moduloNombreCorto);
                    var tieneActualizacionEnDescargaCompleta = trWorkerInstancia.TieneActualizacionParaInstalarEnModuloDesactualizado(itemAnio, moduloNombreCorto);
                    // A complete Master download wins over an update. Example: with no Master and
                    // a downloaded update, a licensed year gets Actualizar and an unlicensed year
                    // gets an empty label.
                    btnDescripcion = (tieneMasterEnDescargaCompleta) ? "Instalar" : ((anioLicenciado && tieneActualizacionEnDescargaCompleta) ? "Actualizar" : "");
                    break;
                case (short)EstadoModulo.DesactivadoGenerico:
                    btnDescripcion = "";
                    break;
                // Status codes not listed here give the empty label.
                default:
                    break;
            }
            return btnDescripcion;
        }

        /// <summary>
        /// Refreshes status, button and version texts of every module row of a year from the
        /// business layer. It has no thread check, so callers must already be on the UI thread;
        /// ActualizarUI and AppExternaCerrada_Event provide that.
        /// </summary>
        public void ActualizarRegistrosGrilla(int itemAnio)
        {
            var dgvHRmodulo = ((DataGridView)this.Controls.Find("dgvHRmodulo_" + itemAnio.ToString(), true).FirstOrDefault());
            // Only main rows carry a short name in column 0, so the helper rows are skipped.
            var rows = dgvHRmodulo.Rows.Cast<DataGridViewRow>().Where(r => r.Cells[0].Value != null).ToList();

            var anioLicenciado = mainNegocio.ObtenerEstadoLicenciado(itemAnio); ;
            foreach (DataGridViewRow row in rows)
            {
                var moduloNombreCorto = row.Cells[0].Value.ToString();

                var moduloEstado = mainNegocio.ObtenerEstadoDescripcion_ByNombreCorto(itemAnio, moduloNombreCorto, anioLicenciado);
                var btnEstado = mainNegocio.ObtenerProductoEstado_ByNombreCorto(itemAnio, moduloNombreCorto, anioLicenciado);
                var btnDescripcion = ObtenerDescBotonAccion(btnEstado, itemAnio, moduloNombreCorto, anioLicenciado);

                string modVersionInstalada, modVersionDisponible;
                ObtenerLabelVersion(itemAnio, moduloNombreCorto, anioLicenciado, out modVersionInstalada, out modVersionDisponible);

                row.Cells[2].Value = moduloEstado;
                row.Cells[2].Style = new DataGridViewCellStyle()
                {
                    BackColor = Util.Util.ObtieneColor(moduloEstado),
                    Font = new System.Drawing.Font("Tahoma", 8.0F, System.Drawing.FontStyle.Bold),
                    ForeColor = System.Drawing.Color.Black,
                    SelectionBackColor = Util.Util.ObtieneColor(moduloEstado),
                    Alignment = DataGridViewContentAlignment.MiddleCenter,
                    SelectionForeColor = System.Drawing.Color.Black
                };
                row.Cells[2].ToolTipText = Util.Util.ObtieneModuloToolTip(moduloEstado);

                // A disabled button cell means a worker task is running, so its label and state
                // are left alone. The version labels are refreshed either way.
                if (row.Cells[4] is DataGridViewDisableButtonCell)
                {
                    if (((DataGridViewDisableButtonCell)row.Cells[4]).Enabled)
                        SetearFormatoBotonAccion(row, btnDescripcion, anioLicenciado);
                    SetearLabelVersion(itemAnio.ToString(), moduloNombreCorto, modVersionInstalada, modVersionDisponible);
                }
                else
                {
                    SetearFormatoBotonAccion(row, btnDescripcion, anioLicenciado);
                    SetearLabelVersion(itemAnio.ToString(), moduloNombreCorto, modVersionInstalada, modVersionDisponible);
                }
            }
        }

        /// <summary>
        /// Refreshes one module row and can rename it. After a Plus/Enterprise switch, the old
        /// short name locates the row and the replacement becomes its new key; for 2021 moving to
        /// Enterprise, "RAD" is found and the row is rewritten as "RAD-ENT".
        /// </summary>
        public void ActualizarRegistrosGrilla(int itemAnio, string moduloNombreCorto, string moduloNombreCortoReemplazo = null)
        {//este metodo se utiliza solamente para cuando cambia estado de Producto a actualizar enterprise
            if (InvokeRequired) { Invoke(new Action(() => ActualizarRegistrosGrilla(itemAnio, moduloNombreCorto, moduloNombreCortoReemplazo))); return; } //los workers llaman desde otros hilos

            var dgvHRmodulo = ((DataGridView)this.Controls.Find("dgvHRmodulo_" + itemAnio.ToString(), true).FirstOrDefault());
            var row = dgvHRmodulo.Rows.Cast<DataGridViewRow>().Where(r => r.Cells[0].Value != null && r.Cells[0].Value.ToString().Equals(moduloNombreCorto)).First();

            //reemplaza el valor anterior por el nuevo luego del cambio
            var moduloNombreCortoNuevo = (string.IsNullOrEmpty(moduloNombreCortoReemplazo)) ? moduloNombreCorto : moduloNombreCortoReemplazo;

            // Every lookup below uses the new name, so status, button and versions describe the
            // replacement product.
            var anioLicenciado = mainNegocio.ObtenerEstadoLicenciado(itemAnio);
            var moduloEstado = mainNegocio.ObtenerEstadoDescripcion_ByNombreCorto(itemAnio, moduloNombreCortoNuevo, anioLicenciado);
            var btnEstado = mainNegocio.ObtenerProductoEstado_ByNombreCorto(itemAnio, moduloNombreCortoNuevo, anioLicenciado);
            var btnDescripcion = ObtenerDescBotonAccion(btnEstado, itemAnio, moduloNombreCortoNuevo, anioLicenciado);

            string modVersionInstalada, modVersionDisponible;
            ObtenerLabelVersion(itemAnio, moduloNombreCortoNuevo, anioLicenciado, out modVersionInstalada, out modVersionDisponible);

            // Column 0 is the key later Find calls match on, so workers must use the new name from
            // here on. Column 1 also shows the short name in place of the description.
            row.Cells[0].Value = moduloNombreCortoNuevo;
            row.Cells[1].Value = moduloNombreCortoNuevo;
            row.Cells[2].Value = moduloEstado;
            row.Cells[2].Style = new DataGridViewCellStyle()
            {
                BackColor = Util.Util.ObtieneColor(moduloEstado),
                Font = new System.Drawing.Font("Tahoma", 8.0F, System.Drawing.FontStyle.Bold),
                ForeColor = System.Drawing.Color.Black,
                SelectionBackColor = Util.Util.ObtieneColor(moduloEstado),
                Alignment = DataGridViewContentAlignment.MiddleCenter,
                SelectionForeColor = System.Drawing.Color.Black
            };
            row.Cells[2].ToolTipText = Util.Util.ObtieneModuloToolTip(moduloEstado);

            if (row.Cells[4] is DataGridViewDisableButtonCell)
            {
                if (((DataGridViewDisableButtonCell)row.Cells[4]).Enabled)
                    SetearFormatoBotonAccion(row, btnDescripcion, anioLicenciado);
                SetearLabelVersion(itemAnio.ToString(), moduloNombreCortoNuevo, modVersionInstalada, modVersionDisponible);
            }
            else
            {
                SetearFormatoBotonAccion(row, btnDescripcion, anioLicenciado);
                SetearLabelVersion(itemAnio.ToString(), moduloNombreCortoNuevo, modVersionInstalada, modVersionDisponible);
            }
        }

        /// <summary>
        /// Full refresh of every year panel after outside changes. It shows the loading dialog,
        /// reloads the file table and installed versions, repaints the licence controls and grid of
        /// each year, then cancels the dialog.
        /// </summary>
        public void ActualizarUI()
        {
            ShowCargando();

            // Both reloads run before the loop, so every year below reads the refreshed file and
            // version data.
            mainNegocio.ActualizaTablaArchivo();
            trWorkerInstancia.ActualizarVersionInstalada();

            foreach (int itemAnio in mainNegocio.aniosRangoCompletoList)
            {
                // Whether a year is the last of the range decides the past-years message, as in
                // AddLabelLicenciasMsg.
                var anioLicenciado = mainNegocio.ObtenerEstadoLicenciado(itemAnio);                
                var comprobacionEnAnioActual = mainNegocio.aniosRangoCompletoList.Last() == itemAnio;
                var tipoPlusEnterprise = mainNegocio.ObtenerTipoRabRad(itemAnio);

                Label labelDescripcion = ((Label)this.Controls.Find("lblAnioLicenciaEstado_" + itemAnio.ToString(), true).FirstOrDefault());
                LinkLabel linkAbrirLicencias = ((LinkLabel)this.Controls.Find("lnkAbrirAppLicencia_" + itemAnio.ToString(), true).FirstOrDefault());
                Button btnCheckActualizaciones = ((Button)this.Controls.Find("btnCheckActualizaciones_" + itemAnio.ToString(), true).FirstOrDefault());
                Label labelLicenciasMsg = ((Label)this.Controls.Find("lblLicenciaMsg_" + itemAnio.ToString(), true).FirstOrDefault());
                ComboBox comboPlusEnterprise = ((ComboBox)this.Controls.Find("cmbHRPlusEnterprise_" + itemAnio.ToString(), true).FirstOrDefault());

                // The badge sits in the sub-header panel, whose parent is the year row panel. That
                // panel's Controls[0] is the header label because of the add order in
                // AddRowTlpHRModulos.
                Control dataContainer = labelDescripcion.Parent.Parent;
                Label labelHeader = ((Label)dataContainer.Controls[0]);

                // When called from another thread the repaint is posted to the UI thread without
                // waiting, so the grid refresh for each year runs later on the UI thread.
                if (dataContainer.InvokeRequired)
                {
                    dataContainer.BeginInvoke(new Action(() =>
                    {
                        if (anioLicenciado)
                        {
                            labelHeader.BackColor = System.Drawing.Color.LightGreen;
                            labelDescripcion.Text = "Licenciado";
                            labelDescripcion.BackColor = System.Drawing.Color.LightGreen;
                            // The Find for the link can return null, and this check covers that
                            // case.
                            if (linkAbrirLicencias != null)
                                linkAbrirLicencias.Visible = !anioLicenciado;
                            labelLicenciasMsg.Visible = !anioLicenciado && !comprobacionEnAnioActual;

                            btnCheckActualizaciones.Enabled = anioLicenciado;
                            comboPlusEnterprise.Enabled = anioLicenciado;
                            comboPlusEnterprise.SelectedIndex = (tipoPlusEnterprise == ((char)TipoProductoPlusEnterprise.PLUS).ToString()) ? 0 : 1;
                        }
                        else
                        {
                            labelHeader.BackColor = System.Drawing.Color.LightPink;
                            labelDescripcion.Text = "No Licenciado";
                            labelDescripcion.BackColor = System.Drawing.Color.LightPink;
                            if (linkAbrirLicencias != null)
                                linkAbrirLicencias.Visible = !anioLicenciado;
                            labelLicenciasMsg.Visible = !anioLicenciado && !comprobacionEnAnioActual;

                            btnCheckActualizaciones.Enabled = anioLicenciado;
                            comboPlusEnterprise.Enabled = anioLicenciado;
                            comboPlusEnterprise.SelectedIndex = (tipoPlusEnterprise == ((char)TipoProductoPlusEnterprise.PLUS).ToString()) ? 0 : 1;
                        }
                        ActualizarRegistrosGrilla(itemAnio);
                    }));
                }
                else
                {
                    if (anioLicenciado)
                    {
                        labelHeader.BackColor = System.Drawing.Color.LightGreen;
                        labelDescripcion.Text = "Licenciado";
                        labelDescripcion.BackColor = System.Drawing.Color.LightGreen;
                        if (linkAbrirLicencias != null)
                            linkAbrirLicencias.Visible = !anioLicenciado;
                        labelLicenciasMsg.Visible = !anioLicenciado && !comprobacionEnAnioActual;

                        btnCheckActualizaciones.Enabled = anioLicenciado;
                        comboPlusEnterprise.Enabled = anioLicenciado;
                        comboPlusEnterprise.SelectedIndex = (tipoPlusEnterprise == ((char)TipoProductoPlusEnterprise.PLUS).ToString()) ? 0 : 1;
                    }
                    else
                    {
                        labelHeader.BackColor = System.Drawing.Color.LightPink;
                        labelDescripcion.Text = "No Licenciado";
                        labelDescripcion.BackColor = System.Drawing.Color.LightPink;
                        if (linkAbrirLicencias != null)
                            linkAbrirLicencias.Visible = !anioLicenciado;
                        labelLicenciasMsg.Visible = !anioLicenciado && !comprobacionEnAnioActual;

                        btnCheckActualizaciones.Enabled = anioLicenciado;
                        comboPlusEnterprise.Enabled = anioLicenciado;
                        comboPlusEnterprise.SelectedIndex = (tipoPlusEnterprise == ((char)TipoProductoPlusEnterprise.PLUS).ToString()) ? 0 : 1;
                    }
                    ActualizarRegistrosGrilla(itemAnio);
                }

            }
            CancelCargando();
        }

        /// <summary>
        /// Shows the loading dialog on a separate task, so the dialog's modal loop runs on that
        /// background thread and the calling thread continues at once.
        /// </summary>
        public void ShowCargando()
        {
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // The form is created on the task's own thread, which then owns it.
                FormCargando = new FrmCargando();

                // A freshly created form has no handle yet, so InvokeRequired is false and the
                // else branch shows it directly on the task thread.
                if (FormCargando.InvokeRequired)
                {
                    FormCargando.BeginInvoke(new Action(() =>
                    {
                        FormCargando.TopMost = true;
                        FormCargando.RunCargando();
                        FormCargando.BringToFront();
                        FormCargando.ShowDialog();
                    }));
                }
                else
                {
                    FormCargando.TopMost = true;
                    FormCargando.RunCargando();
                    FormCargando.BringToFront();
                    FormCargando.ShowDialog();
                }
            });
        }

        /// <summary>
        /// Does nothing if no dialog has been stored yet.
        /// </summary>
        public void CancelCargando()
        {
            if (FormCargando != null)
            {
                FormCargando.CancelCargando();
            }
        }
        #endregion

        #region Bandeja o ventana
        /// <summary>
        /// Sets up tray operation. The form is hidden from the taskbar, the tray icon is shown, and
        /// the tray menu gets a single item that closes the application.
        /// </summary>
        private void EjecutarEnBandejaDeSistema()
        {
            this.ShowInTaskbar = false;
            notifyIcon.Visible = true;
            // The Program flag decides the start state: minimised (and therefore hidden by the
            // SizeChanged handler) when set, normal otherwise.
            this.WindowState = (Program.hrActualizacionesInstalado) ? FormWindowState.Minimized : FormWindowState.Normal;

            ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
            contextMenuStrip.ItemClicked += new ToolStripItemClickedEventHandler(contextMenuStrip_ItemClicked);
            contextMenuStrip.Items.Add(new ToolStripMenuItem { Name = "itemCerrar", Text = "Cerrar Actualizaciones HR" });

            notifyIcon.ContextMenuStrip = contextMenuStrip;
        }

        /// <summary>
        /// Shows a tray balloon for the given number of seconds; the value is converted to
        /// milliseconds, so 5 becomes 5000.
        /// </summary>
        public void MostrarMensajeBandejaSistema(string mensaje, int segundosVisible)
        {
            notifyIcon.BalloonTipText = mensaje;
            notifyIcon.ShowBalloonTip(segundosVisible * 1000);//se mostrara durante el tiempo en milisegundos
            // Removing before adding keeps exactly one subscription no matter how often this is
            // called; removing a handler that was never added does nothing.
            notifyIcon.BalloonTipClicked -= new EventHandler(notifyIcon_BalloonTipClicked);
            notifyIcon.BalloonTipClicked += new EventHandler(notifyIcon_BalloonTipClicked);
        }

        #endregion


        #region Events
        /// <summary>
        /// Accordion toggle. The clicked year opens or closes, and every other year is collapsed,
        /// so at most one panel shows its grid.
        /// </summary>
        private void AccordionHeader_Click(object sender, EventArgs e)
        {
            Panel parentContainer = (Panel)((Label)sender).Parent;

            // Every child of tlpHRmodulos is cast to Panel, so only row panels may be placed in
            // that table.
            foreach (Panel panelContainer in tlpHRmodulos.Controls)
            {
                // Controls[0] and Controls[3] are the header and the grid because of the add order
                // in AddRowTlpHRModulos.
                Label labelHeader = (Label)panelContainer.Controls[0];
                DataGridView dgvHRmodulo = (DataGridView)panelContainer.Controls[3];

                if (panelContainer.Equals(parentContainer))
                {
                    // Height 500 marks an open panel. The same value is set on opening here and
                    // for the initially expanded year.
                    if (panelContainer.Height == 500)//500 is default height config from panel
                    {
                        dgvHRmodulo.Visible = false;
                        panelContainer.AutoScroll = false;
                        panelContainer.Height = 20;//rowHeight
                        labelHeader.Image = global::CL.CyvaVio.Win.Properties.Resources.down_arrow;
                    }
                    else
                    {
                        dgvHRmodulo.Visible = true;
                        panelContainer.AutoScroll = false;
                        panelContainer.Height = 500;
                        labelHeader.Image = global::CL.CyvaVio.Win.Properties.Resources.up_arrow;
                    }
                }
                else
                {
                    dgvHRmodulo.Visible = false;
                    panelContainer.AutoScroll = false;
                    panelContainer.Height = 20;//rowHeight
                    labelHeader.Image = global::CL.CyvaVio.Win.Properties.Resources.down_arrow;
                }
            }
        }
        /// <summary>
        /// Handles clicks in a module grid's action column. Only button cells react: Comprobar
        /// starts a check, Actualizar installs a downloaded update, and Instalar launches the
        /// downloaded Master installer.
        /// </summary>
        private void DgvHRmodulos_ButtonClick(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView dataGridView = (DataGridView)sender;

            // Both tests are needed. Version and disabled cells in this column are text cells, and
            // a header click has RowIndex -1.
            if (dataGridView.Columns[e.ColumnIndex] is DataGridViewDisableButtonColumn)
                if (e.RowIndex >= 0 && dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex] is DataGridViewDisableButtonCell)
                {
                    var buttonValue = dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
                    // Year and module come from the grid's name and the hidden column 0 of the
                    // clicked row, so clicks only work on main rows.
                    var itemAnio = int.Parse(dataGridView.Name.Replace("dgvHRmodulo_", ""));
                    var moduloNombreCorto = dataGridView.Rows[e.RowIndex].Cells[0].Value.ToString();
                    DataGridViewDisableButtonCell btnCell = (DataGridViewDisableButtonCell)dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];

                    // The cell value is an object, and each case matches it against a constant
                    // string.
                    switch (buttonValue)
                    {
                        case "Comprobar":
                            if (btnCell.Enabled)
                            {
                                // Temp working folder under the user's temp path. It is deleted
                                // before a check when a local environment is already installed, so
                                // a new check starts without it.
                                var tempTRFolder = Path.GetTempPath() + "HRACTUALIZACIONES" + "Temp";
                                if (Util.Util.ExisteAmbienteLocalInstalado())
                                    Util.Util.BorrarCarpeta(tempTRFolder);
                                var result = MessageBox.Show($"Al hacer click comprueba y descarga instalador Master para posteriormente poder instalar. Desea continuar?",
                                                             "Advertencia", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                                if (result == DialogResult.Yes)
                                {
                                    // The button is disabled before the worker starts, and
                                    // SetearMensajesUIFinProceso re-enables it when the worker
                                    // reports the end of the check.
                                    btnCell.Enabled = false;//bloquea boton hasta terminar proceso en run(disabled)
                                    var anioLicenciado = mainNegocio.ObtenerEstadoLicenciado(itemAnio);

                                    if (!btnCell.Enabled)//'si' boton no se bloqueo en tarea run no se ejecutara
                                        trWorkerInstancia.TR_Worker_Comprobando(itemAnio, moduloNombreCorto, anioLicenciado);//run
                                }
                                else
                                {
                                    btnCell.Enabled = true;
                                }
                            }
                            break;
                        case "Actualizar":
                            if (btnCell.Enabled)
                            {
                                var resultActualizacion = MessageBox.Show($"Se procedera a instalar version disponible. Se recomienda cerrar previamente el producto asociado para que los cambios tengan efecto. Desea continuar?",
                                                             "Advertencia", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                                if (resultActualizacion == DialogResult.Yes)
                                {
                                    // When the product's executable is known, the update is
                                    // refused while that program is running. Its process name is
                                    // the file name upper-cased without ".EXE", e.g. "APP.EXE"
                                    // gives "APP".
                                    var archivoProducto = mainNegocio.ObtenerArchivoLocal(itemAnio, moduloNombreCorto);
                                    if (archivoProducto != null)
                                    {
                                        var appExterna = archivoProducto.NombreTecnico.ToUpper().Replace(".EXE", string.Empty);
                                        if (Util.Util.EstaAppExternaAbierta(appExterna))
                                        {
                                            AutoClosingMessageBox.Show($"Aplicacion: {archivoProducto.NombreProducto} esta corriendo, porfavor cierre e intente instalar nuevamente para completar el proceso!", "Advertencia (mensaje se cerrara: 5 segundos...)", 7000, MessageBoxIcon.Error);
                                            return;
                                        }
                                    }

                                    btnCell.Enabled = false;//bloquea boton hasta terminar proceso en run(disabled)

                                    // The worker key joins the year, the short name and the
                                    // numeric Instalando task code with underscores.
                                    if (!btnCell.Enabled)//'si' boton no se bloqueo en tarea run no se ejecutara
                                        trWorkerInstancia.TR_Worker_Instalando($"{itemAnio}_{moduloNombreCorto}_{(int)TareaWorker.Instalando}", null);//run
                                }
                                else
                                {
                                    btnCell.Enabled = true;
                                }
                            }
                            break;
                        case "Instalar":
                            if (btnCell.Enabled)//si aun tiene tarea disponible el boton(enable)
                            {
                                // Looks up the worker entries recorded for this year and module;
                                // an empty list means nothing has been downloaded.
                                var instalacionesPorProductoYAnio = trWorkerInstancia.ObtenerWorker(itemAnio, moduloNombreCorto);

                                if (instalacionesPorProductoYAnio.Count > 0)
                                {
                                    // Takes the last Master entry whose download has completed
                                    // (state DescargaBeta).
                                    var instalacionMaster = instalacionesPorProductoYAnio
                                        .Where(o => o.TipoActualizacion == ((char)TipoActualizacion.Master).ToString() && o.EstadoWorker == (int)TareaWorker.DescargaBeta)//se instalan en orden por tanto tomar el ultimo ordenado que cumpla condiciones
                                        .LastOrDefault();
                                    if (instalacionMaster != null)//siempre se instalara primero master
                                    {
                                        MessageBox.Show($"Se procedera a instalar Master. La operacion puede durar varios minutos, se recomienda cerrar previamente el producto asociado para que los cambios tengan efecto!",
                                                             "Advertencia", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                                        var archivoProducto = mainNegocio.ObtenerArchivoLocal(itemAnio, moduloNombreCorto);
                                        if (archivoProducto != null)
                                        {
                                            var appExterna = archivoProducto.NombreTecnico.ToUpper().Replace(".EXE", string.Empty);
                                            if (Util.Util.EstaAppExternaAbierta(appExterna))
                                            {
                                                AutoClosingMessageBox.Show($"Aplicacion: {archivoProducto.NombreProducto} esta corriendo, porfavor cierre e intente instalar nuevamente para completar el proceso!", "Advertencia (mensaje se cerrara: 5 segundos...)", 7000, MessageBoxIcon.Error);
                                                return;
                                            }
                                        }

                                        //Instalador Master obtenido: "HRACTUALIZACIONES//INSTALLERS//HRPLUS_2021_1.0.0.0//HR2021.EXE"
                                        var carpetaSetup = (moduloNombreCorto == "RAB-ENT" || moduloNombreCorto == "RAD-ENT" || moduloNombreCorto == "TRP") ? "SETUP" : "HR";
                                        var instaladoresPath = $"{instalacionMaster.Anio}_{instalacionMaster.NombreCorto}_{instalacionMaster.VersionDisponible}";
                                        // Looks inside that folder for executables under SETUP for
                                        // the Enterprise products and TRP, or under HR otherwise,
                                        // and uses the first match.
                                        List<ArchivoLocal> instalador = Util.Util.ObtenerHRArchivosExe("HRACTUALIZACIONES\\INSTALLERS\\" + instaladoresPath, carpetaSetup);

                                        if (instalador.Count > 0)
                                        {
                                            var instaladorPath = "HRACTUALIZACIONES\\INSTALLERS\\" + instaladoresPath + "\\" + instalador[0].NombreTecnico;/*ruta instalador*/
                                            // Semicolon-joined year, short name, version, download
                                            // number and update type. AppExternaCerrada_Event
                                            // splits it and uses the first three fields to verify
                                            // the install.
                                            var domainData = itemAnio.ToString() + ";" + moduloNombreCorto + ";" + instalacionMaster.VersionDisponible + ";" + instalacionMaster.NroDescarga.ToString() + ";" + instalacionMaster.TipoActualizacion;/*data extra para despues del cierre app*/
                                            // SETUP installers go through the special launcher and
                                            // all others through the normal one. Both register
                                            // AppExternaCerrada_Event, which runs when the process
                                            // exits.
                                            var abreInstalador = (carpetaSetup != "SETUP") ? Util.Util.AbrirAppExterna(Util.Util.RutaInstalacionHR + instaladorPath, AppExternaCerrada_Event, domainData)
                                                : Util.Util.AbrirAppExternaEspecial(Util.Util.RutaInstalacionHR + instaladorPath, AppExternaCerrada_Event, domainData);
                                            if (!abreInstalador)
                                            {
                                                AutoClosingMessageBox.Show($"No se pudo abrir la aplcación, itente nuevamente. Si el problema persiste contacte a mesa de ayuda!", "Advertencia (mensaje se cerrara: 5 segundos...)", 7000, MessageBoxIcon.Warning);
                                                return;
                                            }
                                        }
                                        else
                                        {
                                            AutoClosingMessageBox.Show($"No existe version disponible para instalar, intente nuevamente mas tarde!", "Advertencia (mensaje se cerrara: 5 segundos...)", 7000, MessageBoxIcon.Warning);
                                        }
                                    }
                                    else
                                    {
                                        AutoClosingMessageBox.Show($"No existe version disponible para instalar, intente nuevamente mas tarde!", "Advertencia (mensaje se cerrara: 5 segundos...)", 7000, MessageBoxIcon.Warning);
                                    }
                                }
                                else
                                {
                                    AutoClosingMessageBox.Show($"No existe version disponible para instalar, intente nuevamente mas tarde!", "Advertencia (mensaje se cerrara: 5 segundos...)", 7000, MessageBoxIcon.Warning);
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }

        }

        /// <summary>
        /// Opens the year's licences program. The program name is built from the year's last two
        /// digits, and the year is passed as data so the exit handler knows which panel to refresh.
        /// </summary>
        private void btnAbrirLicencias_Click(object sender, EventArgs e)
        {
            var panel = (Panel)((LinkLabel)sender).Parent;
            // "HR 2021:" on the sub-header's first control becomes "2021".
            var itemAnio = panel.Controls[0].Text.Replace("HR ", "").Replace(":", "");
            // Substring(2) keeps the last two digits, so 2021 gives "Lic32_21".
            var nombreTecnico = "Lic32_" + itemAnio.Substring(2);

            List<ArchivoLocal> appExterna = Util.Util.ObtenerHRArchivosExe("BIN\\", nombreTecnico);
            if (appExterna.Count > 0)
            {
                MessageBox.Show($"Una vez finalizado el licenciamiento es necesario cerrar modulo Licencias para que los cambios se vean reflejados!",
                                                             "Advertencia", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // AppExternaCerrada_Event later recognises this process by the Lic32_ prefix and
                // parses its StartInfo.Arguments as this year.
                var abreApp = Util.Util.AbrirAppExterna(appExterna[0].Ubicacion + "\\" + appExterna[0].NombreTecnico, AppExternaCerrada_Event, itemAnio);//acutalizacionesHR lanzara porceso exe, pero mostrara msg informativo que ahora se estara procesando en lic.exe
            }
            else
            {
                AutoClosingMessageBox.Show($"No existe aplicativo Licencias para este año, porfavor instale cualquier producto de HR para incluir esta aplicación!", "Advertencia (mensaje se cerrara: 5 segundos...)", 7000, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Runs a check of every module of the year whose button was pressed. It requires a
        /// licensed year, asks for confirmation, and keeps the button disabled while the check
        /// runs.
        /// </summary>
        private void btnComprobarActualizaciones_Click(object sender, EventArgs e)
        {
            var tempTRFolder = Path.GetTempPath() + "HRACTUALIZACIONES" + "Temp";
            if (Util.Util.ExisteAmbienteLocalInstalado())
                Util.Util.BorrarCarpeta(tempTRFolder);
            var btn = (Button)sender;

            // The year comes from the button name given in AddPanelSubHeader.
            var itemAnio = int.Parse(btn.Name.Replace("btnCheckActualizaciones_", ""));
            var Licenciado = mainNegocio.ObtenerEstadoLicenciado(itemAnio);
            if (Licenciado)
            {
                var result = MessageBox.Show($"Se procedera a verificar actualizaciones disponibles y su posible instalación, se recomienda cerrar previamente todo producto HR {itemAnio} para que los cambios tengan efecto. Si existen cambios pendientes se veran reflejados en la pantalla, desea continuar?",
                                 "Advertencia", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                if (result == DialogResult.Yes)
                {
                    try
                    {
                        btn.Enabled = false;                        
                        ShowCargando(); 
                        // The worker call is synchronous here, so the button comes back only after
                        // it returns. On an exception the catch re-enables the button and closes
                        // the loading dialog before showing the error.
                        trWorkerInstancia.TR_Worker_Comprobando(itemAnio, Licenciado);//run a todos los modulos del item año del boton comprobar
                        CancelCargando();
                        btn.Enabled = true;
                    }
                    catch (Exception)
                    {
                        btn.Enabled = true;
                        CancelCargando();
                        AutoClosingMessageBox.Show($"Error en proceso, si el problema persiste contacte a mesa de ayuda!", "Advertencia (mensaje se cerrara: 5 segundos...)", 7000, MessageBoxIcon.Warning);
                    }
                }
            }
            else
            {
                // For an unlicensed year the button is disabled and stays so until ActualizarUI or
                // the licences exit handler re-enables it.
                btn.Enabled = false;
                AutoClosingMessageBox.Show($"El año en cuestion no esta Licenciado, por favor registre sus productos para continuar!", "Advertencia (mensaje se cerrara: 5 segundos...)", 7000, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Runs when a launched installer or licences program exits; the sender is the Process. It
        /// rereads file and version state and repaints the affected year. A licences program
        /// updates only the licence controls, while an installer also checks that the expected
        /// version is now installed.
        /// </summary>
        public void AppExternaCerrada_Event(object sender, EventArgs e)
        {
            ShowCargando();

            // The executable name without extension decides which branch handles the event.
            string productoProceso = Path.GetFileNameWithoutExtension(((Process)sender).StartInfo.FileName);
            // First installer exit while a local environment exists but has not been adopted yet:
            // DOCS files are copied from the temp folder, the local environment is set, and the
            // data is reloaded without rebuilding the grids.
            if (!productoProceso.Contains("Lic32_")
                && (Util.Util.ExisteAmbienteLocalInstalado() && !Program.instalacionLocalRealizada))
            {
                var tempTRFolder = Path.GetTempPath() + "HRACTUALIZACIONES" + "Temp";
                if (Directory.Exists(tempTRFolder))
                {
                    Util.Util.CopiarArchivos(tempTRFolder + "\\" + "HRACTUALIZACIONES" + "\\DOCS\\", Util.Util.TraeRutaInstalacion() + "HRACTUALIZACIONES" + "\\DOCS\\", false, true);
                }

                Program.EstableceAmbienteLocal();
                GenericosMainPostAmbienteTemporal();
            }

            // Reloading here makes both branches below see the state written by the program that
            // just exited.
            mainNegocio.ActualizaTablaArchivo();
            trWorkerInstancia.ActualizarVersionInstalada();

            if (productoProceso.Contains("Lic32_"))
            {
                var domainEventData = ((Process)sender).StartInfo.Arguments;//modulo licencias mandara como argumento el itemAnio de registro, por tanto el año del argumento ha sido actualizado

                // For the licences program, Arguments hold the year given when it was opened, e.g.
                // "2021".
                var Licenciado = mainNegocio.ObtenerEstadoLicenciado(int.Parse(domainEventData));
                var comprobacionEnAnioActual = mainNegocio.aniosRangoCompletoList.Last() == int.Parse(domainEventData);//tipo MSG en anios anteriores
                Label labelDescripcion = ((Label)this.Controls.Find("lblAnioLicenciaEstado_" + domainEventData, true).FirstOrDefault());
                LinkLabel linkAbrirLicencias = ((LinkLabel)this.Controls.Find("lnkAbrirAppLicencia_" + domainEventData, true).FirstOrDefault());
                Button btnCheckActualizaciones = ((Button)this.Controls.Find("btnCheckActualizaciones_" + domainEventData, true).FirstOrDefault());
                Label labelLicenciasMsg = ((Label)this.Controls.Find("lblLicenciaMsg_" + domainEventData, true).FirstOrDefault());
                ComboBox comboPlusEnterprise = ((ComboBox)this.Controls.Find("cmbHRPlusEnterprise_" + domainEventData, true).FirstOrDefault());
                // The header label is reached from the licence badge through its two parents, as
                // in ActualizarUI.
                Label labelHeader = ((Label)labelDescripcion.Parent.Parent.Controls[0]);

                // The grid is refreshed before the loading dialog is cancelled, so button labels
                // reflect the new licence state.
                ActualizarRegistrosGrilla(int.Parse(domainEventData)); //ver los labels imagenes        
                CancelCargando();
                if (Licenciado)
                {
                    labelHeader.BackColor = System.Drawing.Color.LightGreen;
                    labelDescripcion.Text = "Licenciado";
                    labelDescripcion.BackColor = System.Drawing.Color.LightGreen;
                    if (linkAbrirLicencias != null)
                        if (linkAbrirLicencias.InvokeRequired)
                        {
                            linkAbrirLicencias.BeginInvoke(new Action(() =>
                            {
                                linkAbrirLicencias.Visible = !Licenciado;
                            }));
                        }
                        else
                        {
                            linkAbrirLicencias.Visible = !Licenciado;
                        }

                    if (labelLicenciasMsg.InvokeRequired)
                    {
                        labelLicenciasMsg.BeginInvoke(new Action(() =>
                        {
                            labelLicenciasMsg.Visible = !Licenciado && !comprobacionEnAnioActual;
                        }));
                    }
                    else
                    {
                        labelLicenciasMsg.Visible = !Licenciado && !comprobacionEnAnioActual;
                    }

                    if (btnCheckActualizaciones.InvokeRequired)
                    {
                        btnCheckActualizaciones.BeginInvoke(new Action(() =>
                        {
                            btnCheckActualizaciones.Enabled = Licenciado;
                        }));
                    }
                    else
                    {
                        btnCheckActualizaciones.Enabled = Licenciado;
                    }

                    if (comboPlusEnterprise.InvokeRequired)
                    {
                        comboPlusEnterprise.BeginInvoke(new Action(() =>
                        {
                            comboPlusEnterprise.Enabled = Licenciado;
                        }));
                    }
                    else
                    {
                        comboPlusEnterprise.Enabled = Licenciado;
                    }
                    AutoClosingMessageBox.Show($"Felicitaciones el proceso de Licencia a terminado correctamente!", "Informacion (mensaje se cerrara: 5 segundos...)", 7000, MessageBoxIcon.Information);
                }
                else
                {
                    labelHeader.BackColor = System.Drawing.Color.LightPink;
                    labelDescripcion.Text = "No Licenciado";
                    labelDescripcion.BackColor = System.Drawing.Color.LightPink;
                    if (linkAbrirLicencias != null)
                        if (linkAbrirLicencias.InvokeRequired)
                        {
                            linkAbrirLicencias.BeginInvoke(new Action(() =>
                            {
                                linkAbrirLicencias.Visible = !Licenciado;
                            }));
                        }
                        else
                        {
                            linkAbrirLicencias.Visible = !Licenciado;
                        }

                    if (labelLicenciasMsg.InvokeRequired)
                    {
                        labelLicenciasMsg.BeginInvoke(new Action(() =>
                        {
                            labelLicenciasMsg.Visible = !Licenciado && !comprobacionEnAnioActual;
                        }));
                    }
                    else
                    {
                        labelLicenciasMsg.Visible = !Licenciado && !comprobacionEnAnioActual;
                    }

                    if (btnCheckActualizaciones.InvokeRequired)
                    {
                        btnCheckActualizaciones.BeginInvoke(new Action(() =>
                        {
                            btnCheckActualizaciones.Enabled = Licenciado;
                        }));
                    }
                    else
                    {
                        btnCheckActualizaciones.Enabled = Licenciado;
                    }

                    if (comboPlusEnterprise.InvokeRequired)
                    {
                        comboPlusEnterprise.BeginInvoke(new Action(() =>
                        {
                            comboPlusEnterprise.Enabled = Licenciado;
                        }));
                    }
                    else
                    {
                        comboPlusEnterprise.Enabled = Licenciado;
                    }
                    AutoClosingMessageBox.Show($"No se veran reflejados los cambios debido a que no se pudo efectuar el licenciamiento de sus productos!", "Advertencia (mensaje se cerrara: 5 segundos...)", 7000, MessageBoxIcon.Warning);
                }
            }
            else
            {
                // Installer exits carry the semicolon data built in DgvHRmodulos_ButtonClick.
                // Domain is preferred and Arguments are the fallback, and fields 0, 1 and 2 must
                // be year, short name and expected version.
                var domainEventData = (string.IsNullOrEmpty(((Process)sender).StartInfo.Domain)) ? ((Process)sender).StartInfo.Arguments : ((Process)sender).StartInfo.Domain;//se pasa data del domain, del lanzador del proceso para manejar version instalada y desintalado producto (La data se reinicia con la apertura del programa lanzador)
                // A string with fewer than three fields makes the index reads below throw.
                var dataDominio = domainEventData.Split(";");
                var itemAnio = int.Parse(dataDominio[0]);
                var moduloNombreCorto = dataDominio[1];
                var versionEsperada = dataDominio[2];

                var Licenciado = mainNegocio.ObtenerEstadoLicenciado(itemAnio);
                var comprobacionEnAnioActual = mainNegocio.aniosRangoCompletoList.Last() == itemAnio;//tipo MSG en anios anteriores
                Label labelDescripcion = ((Label)this.Controls.Find("lblAnioLicenciaEstado_" + itemAnio.ToString(), true).FirstOrDefault());
                LinkLabel linkAbrirLicencias = ((LinkLabel)this.Controls.Find("lnkAbrirAppLicencia_" + itemAnio.ToString(), true).FirstOrDefault());
                Button btnCheckActualizaciones = ((Button)this.Controls.Find("btnCheckActualizaciones_" + itemAnio.ToString(), true).FirstOrDefault());
                Label labelLicenciasMsg = ((Label)this.Controls.Find("lblLicenciaMsg_" + itemAnio.ToString(), true).FirstOrDefault());
                Label labelHeader = ((Label)labelDescripcion.Parent.Parent.Controls[0]);

                ActualizarRegistrosGrilla(itemAnio);
                CancelCargando();
                if (Licenciado)
                {
                    labelHeader.BackColor = System.Drawing.Color.LightGreen;
                    labelDescripcion.Text = "Licenciado";
                    labelDescripcion.BackColor = System.Drawing.Color.LightGreen;
                    if (linkAbrirLicencias != null)
                        if (linkAbrirLicencias.InvokeRequired)
                        {
                            linkAbrirLicencias.BeginInvoke(new Action(() =>
                            {
                                linkAbrirLicencias.Visible = !Licenciado;
                            }));
                        }
                        else
                        {
                            linkAbrirLicencias.Visible = !Licenciado;
                        }

                    if (labelLicenciasMsg.InvokeRequired)
                    {
                        labelLicenciasMsg.BeginInvoke(new Action(() =>
                        {
                            labelLicenciasMsg.Visible = !Licenciado && !comprobacionEnAnioActual;
                        }));
                    }
                    else
                    {
                        labelLicenciasMsg.Visible = !Licenciado && !comprobacionEnAnioActual;
                    }

                    if (btnCheckActualizaciones.InvokeRequired)
                    {
                        btnCheckActualizaciones.BeginInvoke(new Action(() =>
                        {
                            btnCheckActualizaciones.Enabled = Licenciado;
                        }));
                    }
                    else
                    {
                        btnCheckActualizaciones.Enabled = Licenciado;
                    }
                }
                else
                {
                    labelHeader.BackColor = System.Drawing.Color.LightPink;
                    labelDescripcion.Text = "No Licenciado";
                    labelDescripcion.BackColor = System.Drawing.Color.LightPink;
                    if (linkAbrirLicencias != null)
                        if (linkAbrirLicencias.InvokeRequired)
                        {
                            linkAbrirLicencias.BeginInvoke(new Action(() =>
                            {
                                linkAbrirLicencias.Visible = !Licenciado;
                            }));
                        }
                        else
                        {
                            linkAbrirLicencias.Visible = !Licenciado;
                        }

                    if (labelLicenciasMsg.InvokeRequired)
                    {
                        labelLicenciasMsg.BeginInvoke(new Action(() =>
                        {
                            labelLicenciasMsg.Visible = !Licenciado && !comprobacionEnAnioActual;
                        }));
                    }
                    else
                    {
                        labelLicenciasMsg.Visible = !Licenciado && !comprobacionEnAnioActual;
                    }

                    if (btnCheckActualizaciones.InvokeRequired)
                    {
                        btnCheckActualizaciones.BeginInvoke(new Action(() =>
                        {
                            btnCheckActualizaciones.Enabled = Licenciado;
                        }));
                    }
                    else
                    {
                        btnCheckActualizaciones.Enabled = Licenciado;
                    }
                }

                var requierePlusEnterprise = (dataDominio[1] == "RAB-ENT" || dataDominio[1] == "RAD-ENT");
                var archivoProducto = mainNegocio.ObtenerArchivoLocal(int.Parse(dataDominio[0]), dataDominio[1]);
                if (archivoProducto != null && (archivoProducto.VersionHomologada == versionEsperada || requierePlusEnterprise))
                {
                    // Hands the same data string to the worker to record the completed
                    // installation.
                    trWorkerInstancia.TR_Worker_Instalado(domainEventData);

                    AutoClosingMessageBox.Show($"Felicitaciones, el producto { archivoProducto.NombreProducto} ha sido instalado!", "Informacion (mensaje se cerrara: 5 segundos...)", 7000, MessageBoxIcon.Information);
                    if (requierePlusEnterprise)
                        AutoClosingMessageBox.Show($"Recuerde que al instalar este producto Enterprise es necesario modificar el archivo [Enterprise.xml] ubicado en la ruta: {archivoProducto.Ubicacion}", "Informacion (mensaje se cerrara: 15 segundos...)", 21000, MessageBoxIcon.Information);
                }
                else
                {
                    AutoClosingMessageBox.Show($"El producto aun no ha sido instalado, no se veran reflejados los cambios!", "Advertencia (mensaje se cerrara: 5 segundos...)", 7000, MessageBoxIcon.Warning);
                }
            }
        }


        /// <summary>
        /// User change of the Plus/Enterprise combo. After confirmation it removes the current RAB
        /// or RAD variant, stores the new choice, renames the grid row and opens the licences
        /// program for reactivation.
        /// </summary>
        private void cmbTipoPlusEnterprise_Click(object sender, EventArgs e)
        {
            var cmbTipoPE = (ComboBox)sender;
            var panel = (Panel)cmbTipoPE.Parent;
            // Year from the sub-header caption, as in btnAbrirLicencias_Click.
            var itemAnio = int.Parse(panel.Controls[0].Text.Replace("HR ", "").Replace(":", ""));
            // This is the opposite of the exclusion in EstableceProductoAnioRed: years after 2020
            // use RAD and earlier years use RAB.
            var productoTipoRABRAD = (itemAnio > 2020) ? "RAD" : "RAB";

            var Licenciado = mainNegocio.ObtenerEstadoLicenciado(itemAnio);
            if (Licenciado)
            {
                var hrProductoPE = mainNegocio.ObtenerPlusEnterprise(itemAnio);
                // Proceeds only when the selection differs from the stored choice, so picking the
                // current value does nothing.
                if (!cmbTipoPE.SelectedItem.Equals(hrProductoPE.HRTipoDescripcion))
                {
                    // The combo is locked while the dialog and the uninstall run.
                    cmbTipoPE.Enabled = false;
                    var result = MessageBox.Show($"Elegir esta opcion conlleva que el HR {productoTipoRABRAD} anterior si existe sea desinstalado para instalar esta nueva eleccion y que de ahora en adelante se consideren futuras actualizaciones para este producto seleccionado, ademas para que pueda usar el producto se recomienda reactivar en Licencias. Desea continuar el proceso?",
                                             "Advertencia", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                    if (result == DialogResult.Yes)
                    {
                        if (cmbTipoPE.SelectedIndex == 1)
                            AutoClosingMessageBox.Show($"Elegir Enterprise conlleva reinstalar en el ambiente del Cliente si es neceasrio. Despues de completar este proceso dirijase a la pestaña 'MODULOS RED' para descargar el producto requerido", "Advertencia (mensaje se cerrara: 15 segundos...)", 21000, MessageBoxIcon.Warning);

                        var desinstalacionExitosa = false;
                        // The current variant is the one being replaced. Choosing Plus (index 0)
                        // means the -ENT variant is removed and the plain name replaces it;
                        // choosing Enterprise means the reverse. For 2021 and Enterprise: "RAD" is
                        // removed and "RAD-ENT" replaces it.
                        var moduloNombreCorto = (cmbTipoPE.SelectedIndex == 0) ? productoTipoRABRAD + "-ENT" : productoTipoRABRAD;
                        var moduloNombreCortoReemplazo = (cmbTipoPE.SelectedIndex == 0) ? productoTipoRABRAD : productoTipoRABRAD + "-ENT";
                        var archivoLocal = mainNegocio.ObtenerArchivoLocal(itemAnio, moduloNombreCorto);
                        if (archivoLocal != null)
                        {
                            // The running-program check only aborts when the stored type is Plus.
                            if (Util.Util.EstaAppExternaAbierta(archivoLocal.NombreTecnico.ToUpper().Replace(".EXE", string.Empty)))
                            {
                                if (hrProductoPE.HRTipo == ((char)TipoProductoPlusEnterprise.PLUS).ToString())
                                {
                                    AutoClosingMessageBox.Show($"Aplicacion: {archivoLocal.NombreProducto} esta corriendo, porfavor cierre e intente instalar nuevamente para completar el proceso!", "Advertencia (mensaje se cerrara: 5 segundos...)", 7000, MessageBoxIcon.Error);
                                    return;
                                }
                            }

                            // The current variant is detached from its install location. A failure
                            // leaves the stored choice unchanged and only shows a warning.
                            desinstalacionExitosa = Util.Util.DesvincularRABRAD(archivoLocal.Ubicacion, itemAnio.ToString(), productoTipoRABRAD);
                            if (!desinstalacionExitosa)
                                AutoClosingMessageBox.Show($"El producto HR-{productoTipoRABRAD}" + "no pudo ser desinstalado, para volver a relizar el proceso por favor intente mas tarde!", "Advertencia (mensaje se cerrara: 5 segundos...)", 7000, MessageBoxIcon.Warning);
                        }

                        // The new choice is saved when no local file existed or when the uninstall
                        // succeeded.
                        if (archivoLocal == null || desinstalacionExitosa)
                        {
                            PlusEnterprise PEproducto = new PlusEnterprise
                            {
                                HRAnio = itemAnio,
                                HRNombreCorto = productoTipoRABRAD,
                                HRTipo = (cmbTipoPE.SelectedIndex == 0) ? ((char)TipoProductoPlusEnterprise.PLUS).ToString() : ((char)TipoProductoPlusEnterprise.ENTERPRISE).ToString(),
                                HRTipoDescripcion = (cmbTipoPE.SelectedIndex == 0) ? "HR Plus" : "HR Enterprise"
                            };
                            mainNegocio.ActualizarPlusEnterprise(PEproducto);
                            // The year catalog is reloaded so later grid builds and lookups see
                            // the new product.
                            mainNegocio.productosAnioCatalogo = mainNegocio.ObtenerProductosPorAnio();
                            // Renames the row from the removed variant to the new one, so later
                            // worker callbacks can find it by the new short name.
                            ActualizarRegistrosGrilla(itemAnio, moduloNombreCorto, moduloNombreCortoReemplazo);

                            string nombreTecnico = "Lic32_" + itemAnio.ToString().Substring(2);
                            List<ArchivoLocal> archivoLicencias = Util.Util.ObtenerHRArchivosExe("BIN\\", nombreTecnico);//se abrira el ejecutable para reactivar las licencias
                            if (archivoLicencias.Count > 0)
                            {
                                MessageBox.Show($"Para que pueda usar su producto con exito es necesario desactivar su actual registro de activacion y volver activar con su nueva (Factura/Oportunidad). Se procedera a abrir modulo Licencias. Posterior a la desactivacion se recomienda cerrar el modulo y volver a abrir Licencias para activar el nuevo producto!",
                                 "Advertencia", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                Util.Util.AbrirAppExterna(archivoLicencias[0].Ubicacion + "\\" + archivoLicencias[0].NombreTecnico, AppExternaCerrada_Event, itemAnio.ToString());
                            }
                            else
                            {
                                AutoClosingMessageBox.Show($"No existe aplicativo Licencias para este año, porfavor instale cualquier producto de HR para incluir esta aplicación!", "Advertencia (mensaje se cerrara: 5 segundos...)", 7000, MessageBoxIcon.Warning);
                            }
                        }

                        cmbTipoPE.Enabled = true;
                    }
                    else
                    {
                        cmbTipoPE.Enabled = true;
                        // On No, the combo goes back to the stored description, which matches one
                        // of the two items inserted in AddPanelSubHeader.
                        cmbTipoPE.SelectedItem = hrProductoPE.HRTipoDescripcion;
                    }
                }
            }
            else
            {
                AutoClosingMessageBox.Show($"El año en cuestion no esta Licenciado, por favor registre sus productos para continuar!", "Advertencia (mensaje se cerrara: 5 segundos...)", 7000, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Refilters the network product list for the new year. The null guard covers moments
        /// during binding when no value is selected.
        /// </summary>
        private void cmbRedAnio_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbRedAnio.SelectedValue != null)
            {
                EstableceProductoAnioRed(int.Parse(cmbRedAnio.SelectedValue.ToString()));
            }
        }

        /// <summary>
        /// Shows the version for the chosen year and product, the same lookup made in
        /// EstableceHRModulosRed.
        /// </summary>
        private void cmbRedProductos_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbRedProductos.SelectedValue != null)
            {
                var version = mainNegocio.TraeVersionDesdeArchivo(int.Parse(cmbRedAnio.SelectedValue.ToString()), cmbRedProductos.SelectedValue.ToString(), null, true);
                lblRedDescripcion.Text = "Version: " + version;
            }
        }

        /// <summary>
        /// Starts a network-tab download. It picks the highest Master version listed for the chosen
        /// year and product in the versions CSV and hands it to the worker; the button stays
        /// disabled until a success or error callback re-enables it.
        /// </summary>
        private void btnRedDescargar_Click(object sender, EventArgs e)
        {
            btnRedDescargar.Enabled = false;
            // The bar is reset before the download so SetearBarraProgresoModuloRedValor starts
            // from 0.
            progressBarModuloRed.Value = 0;
            var anioRedSeleccionado = cmbRedAnio.SelectedValue.ToString();
            var productoRedSeleccionado = cmbRedProductos.SelectedValue.ToString();
            #region HRactualizaciones_Ruta-Descarga
            string outputFileName = Util.Util.RutaInstalacionHR + "HRACTUALIZACIONES" + "\\DOCS\\versiones.csv";
            #endregion
            // Without the versions file, or without a matching row, the button is re-enabled at
            // once and a warning is shown.
            if (File.Exists(outputFileName))
            {
                var data = Util.Util.ObtenerArchivoVersiones(outputFileName, ";");
                // Columns are year, short name, version, an unused fourth field, update type and
                // base URL. Rows are filtered by year, product and the Master type, ordered with
                // the version comparer, and the last row is the highest version.
                var modulo = data.Where(o => int.Parse(o[0]) == int.Parse(anioRedSeleccionado) && o[1] == productoRedSeleccionado && o[4] == ((char)TipoActualizacion.Master).ToString())
                    .OrderBy(o => o[2], Util.Util.ComparadorVersiones).LastOrDefault();
                if (modulo != null)
                {
                    int anio = int.Parse(modulo[0]);
                    string nombreCorto = modulo[1].ToUpper();
                    string version = modulo[2];
                    string ubicacion = "";
                    char tipoActualizacion = char.Parse(modulo[4]);
                    string urlBase = modulo[5];
                    bool productoRedRemoto = true;

                    var argumentos = $"{anio};{nombreCorto};{version};{ubicacion};{tipoActualizacion};{urlBase};{productoRedRemoto}";
                    // The first slot is left null and the argument string goes in the second.
                    object[] parametros = { null, argumentos };
                    // Downloads into the worker's network installers folder. The form methods
                    // SetearBarraProgresoModuloRedValor, SetearMensajeFinDescargaModuloRed and
                    // SetearMensajeErrorDescargaModuloRed report progress and the result back on
                    // the UI thread.
                    trWorkerInstancia.DescargarDesdeURL(trWorkerInstancia.carpetaInstaladoresInstaRed, parametros, productoRedRemoto);
                }
                else
                {
                    btnRedDescargar.Enabled = true;
                    AutoClosingMessageBox.Show($"No existe archivo disponible para descarga, intente mas tarde!", "Advertencia (mensaje se cerrara: 5 segundos...)", 7000, MessageBoxIcon.Warning);
                }
            }
            else
            {
                btnRedDescargar.Enabled = true;
                AutoClosingMessageBox.Show($"No existe archivo disponible para descarga, intente mas tarde!", "Advertencia (mensaje se cerrara: 5 segundos...)", 7000, MessageBoxIcon.Warning);
            }
        }

        #region Events form y notificacion
        /// <summary>
        /// A left click on the tray icon toggles the window between normal and minimised, first
        /// making it visible if the SizeChanged handler had hidden it.
        /// </summary>
        private void notifyIcon_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (!this.Visible)
                    this.Visible = true;
                if (this.WindowState == FormWindowState.Minimized)
                    this.WindowState = FormWindowState.Normal;
                else
                    this.WindowState = FormWindowState.Minimized;
            }
        }

        /// <summary>
        /// This Close call is the way out of the form, since the title-bar close button is disabled
        /// through CreateParams.
        /// </summary>
        private void contextMenuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)//CUsando el context se muestra para ser manejado desde aca o aplicaciones externas
        {
            if (e.ClickedItem.Name == "itemCerrar")
            {
                this.Close();
            }
        }
        /// <summary>
        /// A click on a balloon brings the window back to normal size and visible.
        /// </summary>
        private void notifyIcon_BalloonTipClicked(object sender, EventArgs e)//CUsando el context se muestra para ser manejado desde aca o aplicaciones externas
        {
            if (!this.Visible)
                this.Visible = true;
            this.WindowState = FormWindowState.Normal;
        }

        /// <summary>
        /// Ties visibility to the window state: minimised hides the form, so it lives only in the
        /// tray, and normal shows it again.
        /// </summary>
        private void formMain_sizeEventhandler(Object sender, EventArgs e)
        {
            if (this.WindowState == FormWindowState.Minimized)
                this.Visible = false;
            if (this.WindowState == FormWindowState.Normal)
                this.Visible = true;
        }
        #endregion
        #endregion
    }
}
