/*
 * Shows a modal OK message box that closes itself after a timeout. A one-shot timer is armed just
 * before the blocking MessageBox.Show call. When it fires, it finds the top-level window whose
 * title equals the caption and sends it a close message. Show first passes the call to the main
 * form's thread when the helper returns a form.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace CL.CyvaVio.Util
{
    public class AutoClosingMessageBox
    {
        private readonly System.Threading.Timer _timeoutTimer;
        private readonly string _caption;

        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam);

        private const int WmClose = 0x0010;

        private AutoClosingMessageBox(string text, string caption, int timeout,MessageBoxIcon information)
        {
            _caption = caption;
            // The timer is armed before MessageBox.Show because Show blocks until the box closes.
            // The due time is in milliseconds, and an Infinite period makes it fire once, on a
            // thread-pool thread.
            _timeoutTimer = new System.Threading.Timer(OnTimerElapsed,null, timeout, System.Threading.Timeout.Infinite);

            switch (information)
            {
                case MessageBoxIcon.Hand:
                    MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    break;
                case MessageBoxIcon.Exclamation:
                    MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    break;
                case MessageBoxIcon.Asterisk:
                    MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    break;
                default:
                    MessageBox.Show(text, caption, MessageBoxButtons.OK, information);
                    break;
            }

        }

        /// <summary>
        /// Invoke is synchronous, so the caller waits until the box closes. The re-entered Show
        /// stops recursing once the helper returns null on that thread.
        /// </summary>
        public static void Show(string text, string caption, int timeout,MessageBoxIcon information)
        {
            Form ventanaPrincipal = Util.VentanaPrincipalEnOtroHilo();
            if (ventanaPrincipal != null)
            {
                ventanaPrincipal.Invoke(new Action(() => Show(text, caption, timeout, information)));
                return;
            }
            new AutoClosingMessageBox(text, caption, timeout,information);
        }

        private void OnTimerElapsed(object state)
        {
            // The window is matched by title only, with any class, so the caption alone identifies
            // the box.
            var mbWnd = FindWindow(null, _caption);
            if (mbWnd != IntPtr.Zero)
                SendMessage(mbWnd, WmClose, IntPtr.Zero, IntPtr.Zero);
            _timeoutTimer.Dispose();
        }
    }
}
