/*
 * Shows a dialog after a document export, with a message and optional buttons for opening the
 * exported file or its folder. A button click stores the chosen action in SelectedAction and
 * closes the window, so callers read SelectedAction once the dialog has closed.
 */
using MiraLor.Utils;
using QuareFen.Wpf.Dialogs;
using System.Windows;
using System.Windows.Controls;
using QuareFen.Localization.Resources;

namespace MiraLor.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for DocumentExportedDialog.xaml
    /// </summary>
    public partial class DocumentExportedDialog : DialogWindow2
    {
        public DocumentExportedDialog(string fileName, bool canOpen, bool hasLocalFile, string message = null)
        {
            InitializeComponent();
            
            // A non-null message replaces the default text; only a null message falls back to the
            // success text with fileName inserted.
            Message.Text = message ?? string.Format(SharedStrings.ExportSuccessMessage, fileName);
            OpenButton.Visibility = canOpen ? Visibility.Visible : Visibility.Collapsed;
            LocationButton.Visibility = hasLocalFile? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// If the window closes without a button click, this stays at the enum's default value.
        /// </summary>
        public ExportedFileAction SelectedAction { get; private set; }

        private void OpenClicked(object sender, RoutedEventArgs e)
        {
            SelectedAction = ExportedFileAction.Open;
            Close();
        }
        private void LocationClicked(object sender, RoutedEventArgs e)
        {
            SelectedAction = ExportedFileAction.OpenFileLocation;
            Close();
        }
    }
}
