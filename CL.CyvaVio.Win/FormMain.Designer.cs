namespace CL.CyvaVio.Win
{
    partial class FormMain
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.fldrBrwsTabIniDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.tabPage8 = new System.Windows.Forms.TabPage();
            this.panelMainContainer = new System.Windows.Forms.Panel();
            this.tlpHRmodulos = new System.Windows.Forms.TableLayoutPanel();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.lblRedDescripcion = new System.Windows.Forms.Label();
            this.progressBarModuloRed = new System.Windows.Forms.ProgressBar();
            this.btnRedDescargar = new System.Windows.Forms.Button();
            this.cmbRedProductos = new System.Windows.Forms.ComboBox();
            this.cmbRedAnio = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.tabPage7 = new System.Windows.Forms.TabPage();
            this.label2 = new System.Windows.Forms.Label();
            this.panel12 = new System.Windows.Forms.Panel();
            this.lblHoraActualizacionAutomatica = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.labelRutaInstalacion = new System.Windows.Forms.Label();
            this.label43 = new System.Windows.Forms.Label();
            this.label41 = new System.Windows.Forms.Label();
            this.label44 = new System.Windows.Forms.Label();
            this.label45 = new System.Windows.Forms.Label();
            this.label47 = new System.Windows.Forms.Label();
            this.label48 = new System.Windows.Forms.Label();
            this.label49 = new System.Windows.Forms.Label();
            this.label50 = new System.Windows.Forms.Label();
            this.label51 = new System.Windows.Forms.Label();
            this.label52 = new System.Windows.Forms.Label();
            this.linkLabel4 = new System.Windows.Forms.LinkLabel();
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.tabPage8.SuspendLayout();
            this.panelMainContainer.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tabPage7.SuspendLayout();
            this.panel12.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 42.81201F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 57.18799F));
            this.tableLayoutPanel1.Controls.Add(this.pictureBox1, 0, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(-2, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(1266, 739);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(3, 3);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(454, 733);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            // 
            // fldrBrwsTabIniDialog
            // 
            this.fldrBrwsTabIniDialog.SelectedPath = "C:\\";
            // 
            // tabPage8
            // 
            this.tabPage8.BackColor = System.Drawing.SystemColors.Control;
            this.tabPage8.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tabPage8.Controls.Add(this.panelMainContainer);
            this.tabPage8.Location = new System.Drawing.Point(4, 29);
            this.tabPage8.Name = "tabPage8";
            this.tabPage8.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage8.Size = new System.Drawing.Size(883, 711);
            this.tabPage8.TabIndex = 7;
            this.tabPage8.Text = "MODULOS HR";
            // 
            // panelMainContainer
            // 
            this.panelMainContainer.AutoScroll = true;
            this.panelMainContainer.Controls.Add(this.tlpHRmodulos);
            this.panelMainContainer.Location = new System.Drawing.Point(2, 8);
            this.panelMainContainer.Name = "panelMainContainer";
            this.panelMainContainer.Size = new System.Drawing.Size(834, 704);
            this.panelMainContainer.TabIndex = 1;
            // 
            // tlpHRmodulos
            // 
            this.tlpHRmodulos.AutoSize = true;
            this.tlpHRmodulos.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Inset;
            this.tlpHRmodulos.ColumnCount = 1;
            this.tlpHRmodulos.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpHRmodulos.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 21F));
            this.tlpHRmodulos.Location = new System.Drawing.Point(3, 13);
            this.tlpHRmodulos.Name = "tlpHRmodulos";
            this.tlpHRmodulos.RowCount = 1;
            this.tlpHRmodulos.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpHRmodulos.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 49F));
            this.tlpHRmodulos.Size = new System.Drawing.Size(811, 51);
            this.tlpHRmodulos.TabIndex = 0;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage8);
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage7);
            this.tabControl1.Location = new System.Drawing.Point(451, 1);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(891, 744);
            this.tabControl1.TabIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.BackColor = System.Drawing.SystemColors.Control;
            this.tabPage1.Controls.Add(this.panel1);
            this.tabPage1.Location = new System.Drawing.Point(4, 29);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(883, 711);
            this.tabPage1.TabIndex = 9;
            this.tabPage1.Text = "MODULOS RED";
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.lblRedDescripcion);
            this.panel1.Controls.Add(this.progressBarModuloRed);
            this.panel1.Controls.Add(this.btnRedDescargar);
            this.panel1.Controls.Add(this.cmbRedProductos);
            this.panel1.Controls.Add(this.cmbRedAnio);
            this.panel1.Controls.Add(this.label4);
            this.panel1.Controls.Add(this.label7);
            this.panel1.Location = new System.Drawing.Point(21, 57);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(800, 431);
            this.panel1.TabIndex = 26;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Segoe UI", 9F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point);
            this.label3.Location = new System.Drawing.Point(536, 174);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(152, 20);
            this.label3.TabIndex = 31;
            this.label3.Text = "(Progreso descarga)";
            // 
            // lblRedDescripcion
            // 
            this.lblRedDescripcion.AutoSize = true;
            this.lblRedDescripcion.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.lblRedDescripcion.Location = new System.Drawing.Point(399, 116);
            this.lblRedDescripcion.Name = "lblRedDescripcion";
            this.lblRedDescripcion.Size = new System.Drawing.Size(104, 20);
            this.lblRedDescripcion.TabIndex = 30;
            this.lblRedDescripcion.Text = "Version: 1.0.0";
            // 
            // progressBarModuloRed
            // 
            this.progressBarModuloRed.Location = new System.Drawing.Point(13, 174);
            this.progressBarModuloRed.Name = "progressBarModuloRed";
            this.progressBarModuloRed.Size = new System.Drawing.Size(493, 20);
            this.progressBarModuloRed.TabIndex = 0;
            // 
            // btnRedDescargar
            // 
            this.btnRedDescargar.Location = new System.Drawing.Point(536, 39);
            this.btnRedDescargar.Name = "btnRedDescargar";
            this.btnRedDescargar.Size = new System.Drawing.Size(234, 72);
            this.btnRedDescargar.TabIndex = 27;
            this.btnRedDescargar.Text = "Descargar";
            this.btnRedDescargar.UseVisualStyleBackColor = true;
            this.btnRedDescargar.Click += new System.EventHandler(this.btnRedDescargar_Click);
            // 
            // cmbRedProductos
            // 
            this.cmbRedProductos.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbRedProductos.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.cmbRedProductos.FormattingEnabled = true;
            this.cmbRedProductos.Location = new System.Drawing.Point(229, 81);
            this.cmbRedProductos.Name = "cmbRedProductos";
            this.cmbRedProductos.Size = new System.Drawing.Size(277, 28);
            this.cmbRedProductos.TabIndex = 26;
            this.cmbRedProductos.SelectedIndexChanged += new System.EventHandler(this.cmbRedProductos_SelectedIndexChanged);
            // 
            // cmbRedAnio
            // 
            this.cmbRedAnio.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbRedAnio.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.cmbRedAnio.FormattingEnabled = true;
            this.cmbRedAnio.Location = new System.Drawing.Point(229, 37);
            this.cmbRedAnio.Name = "cmbRedAnio";
            this.cmbRedAnio.Size = new System.Drawing.Size(277, 28);
            this.cmbRedAnio.TabIndex = 25;
            this.cmbRedAnio.SelectedIndexChanged += new System.EventHandler(this.cmbRedAnio_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.label4.Location = new System.Drawing.Point(13, 81);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(164, 20);
            this.label4.TabIndex = 24;
            this.label4.Text = "Producto HyperRenta:";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.label7.Location = new System.Drawing.Point(13, 39);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(115, 20);
            this.label7.TabIndex = 6;
            this.label7.Text = "Seleccione año:";
            // 
            // tabPage7
            // 
            this.tabPage7.BackColor = System.Drawing.SystemColors.Control;
            this.tabPage7.Controls.Add(this.label2);
            this.tabPage7.Controls.Add(this.panel12);
            this.tabPage7.Controls.Add(this.linkLabel4);
            this.tabPage7.Location = new System.Drawing.Point(4, 29);
            this.tabPage7.Name = "tabPage7";
            this.tabPage7.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage7.Size = new System.Drawing.Size(883, 711);
            this.tabPage7.TabIndex = 8;
            this.tabPage7.Text = "INFORMACIÓN";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label2.Location = new System.Drawing.Point(18, 682);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(159, 20);
            this.label2.TabIndex = 26;
            this.label2.Text = "Versión producto: 1.2.0";
            // 
            // panel12
            // 
            this.panel12.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel12.Controls.Add(this.lblHoraActualizacionAutomatica);
            this.panel12.Controls.Add(this.label1);
            this.panel12.Controls.Add(this.labelRutaInstalacion);
            this.panel12.Controls.Add(this.label43);
            this.panel12.Controls.Add(this.label41);
            this.panel12.Controls.Add(this.label44);
            this.panel12.Controls.Add(this.label45);
            this.panel12.Controls.Add(this.label47);
            this.panel12.Controls.Add(this.label48);
            this.panel12.Controls.Add(this.label49);
            this.panel12.Controls.Add(this.label50);
            this.panel12.Controls.Add(this.label51);
            this.panel12.Controls.Add(this.label52);
            this.panel12.Location = new System.Drawing.Point(22, 56);
            this.panel12.Name = "panel12";
            this.panel12.Size = new System.Drawing.Size(809, 431);
            this.panel12.TabIndex = 25;
            // 
            // lblHoraActualizacionAutomatica
            // 
            this.lblHoraActualizacionAutomatica.AutoSize = true;
            this.lblHoraActualizacionAutomatica.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.lblHoraActualizacionAutomatica.Location = new System.Drawing.Point(301, 75);
            this.lblHoraActualizacionAutomatica.Name = "lblHoraActualizacionAutomatica";
            this.lblHoraActualizacionAutomatica.Size = new System.Drawing.Size(29, 23);
            this.lblHoraActualizacionAutomatica.TabIndex = 25;
            this.lblHoraActualizacionAutomatica.Text = "-.-";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.label1.Location = new System.Drawing.Point(13, 75);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(273, 20);
            this.label1.TabIndex = 24;
            this.label1.Text = "Hora ultima actualización automática:";
            // 
            // labelRutaInstalacion
            // 
            this.labelRutaInstalacion.AutoSize = true;
            this.labelRutaInstalacion.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.labelRutaInstalacion.Location = new System.Drawing.Point(301, 32);
            this.labelRutaInstalacion.Name = "labelRutaInstalacion";
            this.labelRutaInstalacion.Size = new System.Drawing.Size(154, 23);
            this.labelRutaInstalacion.TabIndex = 7;
            this.labelRutaInstalacion.Text = "Aún no definida...";
            // 
            // label43
            // 
            this.label43.AutoSize = true;
            this.label43.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.label43.Location = new System.Drawing.Point(13, 195);
            this.label43.Name = "label43";
            this.label43.Size = new System.Drawing.Size(217, 20);
            this.label43.TabIndex = 13;
            this.label43.Text = "Simbologia estado productos:";
            // 
            // label41
            // 
            this.label41.AutoSize = true;
            this.label41.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.label41.Location = new System.Drawing.Point(13, 35);
            this.label41.Name = "label41";
            this.label41.Size = new System.Drawing.Size(266, 20);
            this.label41.TabIndex = 6;
            this.label41.Text = "Ruta para la instalacion modulos HR:";
            // 
            // label44
            // 
            this.label44.AutoSize = true;
            this.label44.Font = new System.Drawing.Font("Segoe UI", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.label44.Location = new System.Drawing.Point(69, 339);
            this.label44.Name = "label44";
            this.label44.Size = new System.Drawing.Size(658, 38);
            this.label44.TabIndex = 23;
            this.label44.Text = "Desactualizado. Esta Instalado pero faltan instalar actualizaciones, al presionar boton comprueba\r\npara luego dar la opcion de instalar";
            // 
            // label45
            // 
            this.label45.AutoSize = true;
            this.label45.Font = new System.Drawing.Font("Segoe UI", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.label45.Location = new System.Drawing.Point(71, 236);
            this.label45.Name = "label45";
            this.label45.Size = new System.Drawing.Size(520, 19);
            this.label45.TabIndex = 19;
            this.label45.Text = "No Licenciado. A pesar que esta instalado debe activar en modulo Licencias!";
            // 
            // label47
            // 
            this.label47.AutoSize = true;
            this.label47.BackColor = System.Drawing.Color.LightPink;
            this.label47.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label47.Font = new System.Drawing.Font("Segoe UI", 5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label47.Location = new System.Drawing.Point(11, 240);
            this.label47.Name = "label47";
            this.label47.Size = new System.Drawing.Size(45, 14);
            this.label47.TabIndex = 14;
            this.label47.Text = "                   ";
            this.label47.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label48
            // 
            this.label48.AutoSize = true;
            this.label48.Font = new System.Drawing.Font("Segoe UI", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.label48.Location = new System.Drawing.Point(71, 305);
            this.label48.Name = "label48";
            this.label48.Size = new System.Drawing.Size(421, 19);
            this.label48.TabIndex = 21;
            this.label48.Text = "Licenciado y/o actualizado con las ultimas versiones vigentes ";
            // 
            // label49
            // 
            this.label49.AutoSize = true;
            this.label49.BackColor = System.Drawing.Color.Silver;
            this.label49.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label49.Font = new System.Drawing.Font("Segoe UI", 5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label49.Location = new System.Drawing.Point(11, 272);
            this.label49.Name = "label49";
            this.label49.Size = new System.Drawing.Size(45, 14);
            this.label49.TabIndex = 15;
            this.label49.Text = "                   ";
            this.label49.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label50
            // 
            this.label50.AutoSize = true;
            this.label50.Font = new System.Drawing.Font("Segoe UI", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.label50.Location = new System.Drawing.Point(71, 269);
            this.label50.Name = "label50";
            this.label50.Size = new System.Drawing.Size(703, 19);
            this.label50.TabIndex = 20;
            this.label50.Text = "No instalado. Al presionar boton comprueba ejecutable y descarga para luego dar la opcion de instalar";
            // 
            // label51
            // 
            this.label51.AutoSize = true;
            this.label51.BackColor = System.Drawing.Color.LightGreen;
            this.label51.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label51.Font = new System.Drawing.Font("Segoe UI", 5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label51.Location = new System.Drawing.Point(11, 307);
            this.label51.Name = "label51";
            this.label51.Size = new System.Drawing.Size(45, 14);
            this.label51.TabIndex = 16;
            this.label51.Text = "                   ";
            this.label51.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label52
            // 
            this.label52.AutoSize = true;
            this.label52.BackColor = System.Drawing.Color.Khaki;
            this.label52.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label52.Font = new System.Drawing.Font("Segoe UI", 5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label52.Location = new System.Drawing.Point(11, 341);
            this.label52.Name = "label52";
            this.label52.Size = new System.Drawing.Size(45, 14);
            this.label52.TabIndex = 17;
            this.label52.Text = "                   ";
            this.label52.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // linkLabel4
            // 
            this.linkLabel4.AutoSize = true;
            this.linkLabel4.Enabled = false;
            this.linkLabel4.Location = new System.Drawing.Point(557, 659);
            this.linkLabel4.Name = "linkLabel4";
            this.linkLabel4.Size = new System.Drawing.Size(260, 20);
            this.linkLabel4.TabIndex = 8;
            this.linkLabel4.TabStop = true;
            this.linkLabel4.Text = "Acceda al manual de activación aqui  ";
            // 
            // notifyIcon
            // 
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Text = "Actualizaciones HR";
            this.notifyIcon.Visible = true;
            this.notifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseClick);
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1307, 745);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "FormMain";
            this.Text = "Actualizaciones HR";
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.tabPage8.ResumeLayout(false);
            this.panelMainContainer.ResumeLayout(false);
            this.panelMainContainer.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tabPage7.ResumeLayout(false);
            this.tabPage7.PerformLayout();
            this.panel12.ResumeLayout(false);
            this.panel12.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.FolderBrowserDialog fldrBrwsTabIniDialog;
        private System.Windows.Forms.TabPage tabPage8;
        private System.Windows.Forms.TableLayoutPanel tlpHRmodulos;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage7;
        private System.Windows.Forms.Panel panel12;
        private System.Windows.Forms.Label label43;
        private System.Windows.Forms.Label label44;
        private System.Windows.Forms.Label label45;
        private System.Windows.Forms.Label label47;
        private System.Windows.Forms.Label label48;
        private System.Windows.Forms.Label label49;
        private System.Windows.Forms.Label label50;
        private System.Windows.Forms.Label label51;
        private System.Windows.Forms.Label label52;
        private System.Windows.Forms.LinkLabel linkLabel4;
        private System.Windows.Forms.Label label41;
        private System.Windows.Forms.Label labelRutaInstalacion;
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblHoraActualizacionAutomatica;
        private System.Windows.Forms.Panel panelMainContainer;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ComboBox cmbRedAnio;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button btnRedDescargar;
        private System.Windows.Forms.ComboBox cmbRedProductos;
        private System.Windows.Forms.ProgressBar progressBarModuloRed;
        private System.Windows.Forms.Label lblRedDescripcion;
        private System.Windows.Forms.Label label3;
    }
}
