/*
 * Clears a TextBox by replacing a full selection with an empty string, so undo can restore the
 * text; empty boxes are skipped.
 */
using System.Windows.Controls;

namespace MiraLor.Behaviors
{
    public static class TextBoxExtensions
    {
        public static void UndoableClear(this TextBox target)
        {
            if (string.IsNullOrEmpty(target.Text))
            {
                return;
            }

            target.SelectAll();
            target.SelectedText = string.Empty;
        }
    }
}
