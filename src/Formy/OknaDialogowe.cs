/*
 * Shows modal Windows Forms message boxes with fixed captions and icons: the error and warning
 * boxes offer only OK, and the question box offers Yes and No.
 */
using System.Windows.Forms;

namespace Infra.Formy
{
    /// <summary>
    /// Typowe okna komunikatów.
    /// </summary>
    public static class OknaDialogowe
    {
        public static void ErrorSzablon(string tekst)
        {
            MessageBox.Show(tekst, "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void WarningSzablon(string tekst)
        {
            MessageBox.Show(tekst, "Uwaga", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// The caller tests the returned DialogResult for Yes or No.
        /// </summary>
        public static DialogResult TakNie(string tekst)
        {
            return MessageBox.Show(tekst, "Pytanie", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }
    }
}
