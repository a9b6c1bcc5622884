using System;
using System.Drawing;
using System.Windows.Forms;

namespace CL.CyvaVio.Win
{
    /// <summary>
    /// Ventana "cargando" que FormMain abre (ShowCargando) mientras procesa y cierra (CancelCargando)
    /// </summary>
    public class FrmCargando : Form
    {
        private readonly ProgressBar progressBarCargando;
        /// <summary>
        /// Set by CancelCargando before any close is tried, so a cancel that arrives before the
        /// window is shown still keeps it from staying open.
        /// </summary>
        private bool cancelado;

        public FrmCargando()
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            ControlBox = false;
            ClientSize = new Size(320, 70);
            Text = "Actualizaciones HR";
            Controls.Add(new Label { Text = "Cargando, por favor espere...", Location = new Point(12, 10), AutoSize = true, Font = new Font("Tahoma", 8.0F, FontStyle.Bold) });
            progressBarCargando = new ProgressBar { Location = new Point(12, 35), Size = new Size(296, 20) };
            Controls.Add(progressBarCargando);
        }

        public void RunCargando()
        {
            progressBarCargando.Style = ProgressBarStyle.Marquee;
        }

        public void CancelCargando()
        {
            cancelado = true;
            // From another thread the close is queued on the form's thread. With no handle yet
            // nothing is closed here, and the flag alone stops the later show.
            if (InvokeRequired)
                BeginInvoke(new Action(Close));
            else if (IsHandleCreated)
                Close();
        }

        /// <summary>
        /// ShowCargando la abre desde una tarea: se muestra en el hilo de la ventana principal, que es el unico que crea ventanas
        /// </summary>
        public new DialogResult ShowDialog()
        {
            Form ventanaPrincipal = Util.Util.VentanaPrincipalEnOtroHilo();
            if (ventanaPrincipal == null)
                return base.ShowDialog();

            // Show is queued on the main window's thread, so this path never blocks and returns
            // DialogResult.None.
            ventanaPrincipal.BeginInvoke(new Action(() =>
            {
                if (!cancelado)
                    Show(ventanaPrincipal);
            }));
            return DialogResult.None;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Covers a cancel that lands between the queued Show and the form appearing.
            if (cancelado)
                Close();
        }
    }
}
