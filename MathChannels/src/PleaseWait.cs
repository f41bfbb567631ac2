/*
 * Shows a small message window while a shared flag stays true, and closes itself once a polling
 * timer finds it false.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MathChannels
{
    /// <summary>
    /// A small window shown while a formula compiles; it closes itself once keepAlive turns false.
    /// </summary>
    public class PleaseWait : Form
    {
        private readonly KeepAliveBool keepAlive;
        /// <summary>
        /// A Windows Forms timer, so the check runs on the UI thread and the form closes up to
        /// about 100 ms after the flag clears.
        /// </summary>
        private readonly Timer closeTimer = new Timer { Interval = 100 };

        public PleaseWait(KeepAliveBool keepAlive)
        {
            this.keepAlive = keepAlive;
            Text = "Math channels";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(260, 50);
            // The window has no close button, so closing it is left to the timer.
            ControlBox = false;
            Controls.Add(new Label { Text = "Compiling the formula, please wait...", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            closeTimer.Tick += (sender, e) =>
            {
                if (!this.keepAlive.keepAlive)
                {
                    closeTimer.Stop();
                    Close();
                }
            };
            closeTimer.Start();
        }
    }
}
