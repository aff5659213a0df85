/*
 * A paste command whose parameter chooses between formatted and plain-text pasting. The clipboard
 * contents are queried on every CanExecute call. The owner calls RaiseCanExecuteChanged when it
 * wants WPF to ask again.
 */
using System;
using System.Windows;
using System.Windows.Input;
using QuareFen.Wpf.Utils;
using QuareFen;
using System.Windows.Threading;
using QuareFen.Extensions;
using ClipboardSafe = PDF.Controls.ClipboardSafe;

namespace OfficeSuite.Mail.Cef.Commands
{
    public class PasteCommand : ICommand
    {
        private readonly HtmlEditor htmlEditor;
        public PasteCommand(HtmlEditor htmlEditor)
        {
            this.htmlEditor = htmlEditor;
        }

        internal void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // Only a boxed bool chooses the mode. Null or any other type, including the string
            // "false", means formatting is preserved.
            bool preserveFormatting = parameter != null && parameter is bool ? (bool)parameter : true;
            bool canExecute = false;
            if (preserveFormatting)
            {
                // Formatted pasting accepts text, HTML, RTF, images or a file drop list. Plain
                // pasting accepts only text.
                canExecute = ClipboardSafe.ContainsText() ||
                                ClipboardSafe.ContainsData(DataFormats.Html) ||
                                ClipboardSafe.ContainsData(DataFormats.Rtf) ||
                                ClipboardSafe.ContainsImage() ||
                                ClipboardSafe.ContainsFileDropList();
            }
            else
            {
                canExecute = ClipboardSafe.ContainsText();
            }

            return canExecute;
        }

        public void Execute(object parameter)
        {
            // Follows the same parameter rule as CanExecute, so both always agree on the mode.
            bool preserveFormatting = parameter != null && parameter is bool ? (bool)parameter : true;
            htmlEditor.Paste(preserveFormatting);
        }
    }
}
