namespace WindowsFormsApp
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.linkLabelMensajeHRProductos = new System.Windows.Forms.LinkLabel();
            this.panelHRProductos = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.labelHRActualizacionesDesc = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.linkLabelActualizarHRactual = new System.Windows.Forms.LinkLabel();
            this.buttonClose = new System.Windows.Forms.Button();
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label2 = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // timer
            // 
            this.timer.Enabled = true;
            this.timer.Interval = 7200000;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.linkLabelMensajeHRProductos);
            this.panel1.Controls.Add(this.panelHRProductos);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Location = new System.Drawing.Point(11, 43);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(376, 451);
            this.panel1.TabIndex = 0;
            // 
            // linkLabelMensajeHRProductos
            // 
            this.linkLabelMensajeHRProductos.AutoSize = true;
            this.linkLabelMensajeHRProductos.Enabled = false;
            this.linkLabelMensajeHRProductos.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.linkLabelMensajeHRProductos.Location = new System.Drawing.Point(10, 427);
            this.linkLabelMensajeHRProductos.Name = "linkLabelMensajeHRProductos";
            this.linkLabelMensajeHRProductos.Size = new System.Drawing.Size(296, 16);
            this.linkLabelMensajeHRProductos.TabIndex = 3;
            this.linkLabelMensajeHRProductos.TabStop = true;
            this.linkLabelMensajeHRProductos.Text = "sin actualizaciones disponibles por ahora";
            this.linkLabelMensajeHRProductos.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelMensajeHRProductos_LinkClicked);
            // 
            // panelHRProductos
            // 
            this.panelHRProductos.AutoScroll = true;
            this.panelHRProductos.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelHRProductos.Location = new System.Drawing.Point(8, 131);
            this.panelHRProductos.Name = "panelHRProductos";
            this.panelHRProductos.Size = new System.Drawing.Size(356, 291);
            this.panelHRProductos.TabIndex = 2;
            // 
            // panel2
            // 
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.labelHRActualizacionesDesc);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.linkLabelActualizarHRactual);
            this.panel2.Location = new System.Drawing.Point(8, 8);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(358, 116);
            this.panel2.TabIndex = 1;
            // 
            // labelHRActualizacionesDesc
            // 
            this.labelHRActualizacionesDesc.AutoSize = true;
            this.labelHRActualizacionesDesc.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelHRActualizacionesDesc.Location = new System.Drawing.Point(15, 43);
            this.labelHRActualizacionesDesc.Name = "labelHRActualizacionesDesc";
            this.labelHRActualizacionesDesc.Size = new System.Drawing.Size(254, 18);
            this.labelHRActualizacionesDesc.TabIndex = 2;
            this.labelHRActualizacionesDesc.Text = "La versión: {0}  está ahora disponible.";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(7, 14);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(267, 17);
            this.label1.TabIndex = 1;
            this.label1.Text = "Actualización de HRActualizaciones";
            // 
            // linkLabelActualizarHRactual
            // 
            this.linkLabelActualizarHRactual.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.linkLabelActualizarHRactual.Location = new System.Drawing.Point(266, 92);
            this.linkLabelActualizarHRactual.Name = "linkLabelActualizarHRactual";
            this.linkLabelActualizarHRactual.Size = new System.Drawing.Size(84, 16);
            this.linkLabelActualizarHRactual.TabIndex = 0;
            this.linkLabelActualizarHRactual.TabStop = true;
            this.linkLabelActualizarHRactual.Text = "actualizar";
            this.linkLabelActualizarHRactual.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelActualizarHRactual_LinkClicked);
            // 
            // buttonClose
            // 
            this.buttonClose.BackColor = System.Drawing.SystemColors.ControlDark;
            this.buttonClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonClose.Location = new System.Drawing.Point(354, 9);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(30, 25);
            this.buttonClose.TabIndex = 1;
            this.buttonClose.Text = "X";
            this.buttonClose.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.buttonClose.UseVisualStyleBackColor = false;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // notifyIcon
            // 
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Text = "HRActualizaciones tool 1.0";
            this.notifyIcon.Visible = true;
            this.notifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseClick);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::HRActualizacionesTool.Properties.Resources.hnet_com_image;
            this.pictureBox1.Location = new System.Drawing.Point(11, 4);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(33, 33);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 2;
            this.pictureBox1.TabStop = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(51, 20);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(202, 17);
            this.label2.TabIndex = 3;
            this.label2.Text = "HR Actualizaciones Tool  1.0.0";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Menu;
            this.ClientSize = new System.Drawing.Size(397, 503);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Location = new System.Drawing.Point(0, -100);
            this.Name = "MainForm";
            this.Opacity = 0D;
            this.Text = "Form";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panelHRProductos;
        private System.Windows.Forms.LinkLabel linkLabelActualizarHRactual;
        private System.Windows.Forms.Label labelHRActualizacionesDesc;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.LinkLabel linkLabelMensajeHRProductos;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label2;
    }
}
