using System.Windows.Controls;

namespace QuareFen.Wpf.Controls
{
    public static class TextBoxExtensions
    {
        /// <summary>
        /// Puts text in place of the selection (at the caret when nothing is selected), as typing would, and
        /// leaves the caret after it.
        /// </summary>
        public static void ReplaceTextAtSelection(this TextBox textBox, string text)
        {
            int start = textBox.SelectionStart;
            textBox.SelectedText = text ?? string.Empty;
            textBox.Select(start + textBox.SelectionLength, 0);
        }
    }
}
