/*
 * Extends the file-property view model with a command that copies the property's value to the
 * clipboard.
 */
namespace MiraLor
{
    using System;
    using System.Windows;

    public class SelectableFileMenuInfoPropertyViewModel : FileMenuInfoPropertyViewModel
    {
        public System.Windows.Input.ICommand CopyCommand { get; private set; }

        public SelectableFileMenuInfoPropertyViewModel()
        {
            CopyCommand = new DelegateCommand(CopyValue);
        }

        private void CopyValue(object sender)
        {
            // Exceptions from the clipboard call are caught and ignored, so a failed copy stays
            // silent.
            try
            {
                Clipboard.SetText(PropertyValue);
            }
            catch (Exception)
            {
            }
        }
    }
}
