/*
 * Builds a small fixed tool window, centered on screen and kept off the taskbar, whose only
 * control is a label filling it; its text can be changed while the window stays open.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Infra.Formy
{
    /// <summary>
    /// Okno oczekiwania pokazywane podczas zmiany struktur, kopii zapasowej i odtwarzania bazy.
    /// </summary>
    public class SplashDialog : Form
    {
        private readonly Label etykieta = new Label();

        public SplashDialog(string tytul, string napis)
        {
            Text = tytul;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(320, 80);
            ShowInTaskbar = false;
            etykieta.Dock = DockStyle.Fill;
            etykieta.TextAlign = ContentAlignment.MiddleCenter;
            etykieta.Text = napis;
            Controls.Add(etykieta);
        }

        /// <summary>
        /// Tekst pokazywany w oknie.
        /// </summary>
        public string Napis
        {
            get { return etykieta.Text; }
            set
            {
                etykieta.Text = value;
                // Refresh repaints at once, so new text shows before the message loop runs again;
                // a hidden window just keeps the text.
                if (Visible)
                    Refresh();
            }
        }

        public void ChangeText(string napis)
        {
            Napis = napis;
        }
    }
}
