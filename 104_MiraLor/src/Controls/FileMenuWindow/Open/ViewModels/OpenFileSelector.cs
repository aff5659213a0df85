using System.IO;
using System.Windows;
using Microsoft.Win32;

namespace MiraLor.Controls.FileMenuWindow.Open.ViewModels
{
    /// <summary>
    /// Shows the open-file dialog and returns the chosen path.
    /// </summary>
    internal class OpenFileSelector
    {
        public bool TryGetFileName(string initialDirectory, out string fileName)
        {
            return TryGetFileNameCore(initialDirectory, out fileName);
        }

        public bool TryGetFileName(out string fileName)
        {
            return TryGetFileNameCore(null, out fileName);
        }

        private bool TryGetFileNameCore(string initialDirectory, out string fileName)
        {
            var dialog = new OpenFileDialog();
            // Directory.Exists returns false for null or missing paths, so the dialog then falls
            // back to its own default folder.
            if (Directory.Exists(initialDirectory))
            {
                dialog.InitialDirectory = initialDirectory;
            }

			// The as-cast allows a main window whose DataContext is some other type; the dialog
			// then opens with no filter.
			OfficeDocumentViewModel viewModel = Application.Current.MainWindow.DataContext as OfficeDocumentViewModel;
			if (viewModel != null)
			{
				dialog.Filter = viewModel.FileOpenExtensions();
			} 

            if (dialog.ShowDialog() == true)
            {
                fileName = dialog.FileName;
                return true;
            }

            // On cancel the out value is null and the method returns false.
            fileName = null;
            return false;
        }
    }
}
