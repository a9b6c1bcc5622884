using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace WindowsFormsApp
{
    /// <summary>
    /// Imagen de referencia: donde esta el icono de HR Actualizaciones en la barra de tareas
    /// </summary>
    public class FormNotificationImage : Form
    {
        /// <summary>
        /// Built in code: the reference image comes from the form's resources, zoomed into a
        /// 360x240 client area, topmost and centered so it shows above other windows.
        /// </summary>
        public FormNotificationImage()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormNotificationImage));
            PictureBox pictureBoxReferencia = new PictureBox
            {
                Name = "pictureBoxReferencia",
                Dock = DockStyle.Fill,
                SizeMode = PictureBoxSizeMode.Zoom,
                Image = (Image)resources.GetObject("pictureBoxReferencia.Image")
            };
            Controls.Add(pictureBoxReferencia);
            ClientSize = new Size(360, 240);
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            Text = "Actualizaciones HR: icono en la barra de tareas";
        }
    }
}
