using System.Windows;
using QuareFen.Wpf.Dialogs;

namespace MiraLor
{
    /// <summary>
    /// Asks whether to save the document's changes: ShowDialog returns true for Save, false for
    /// Don't Save and null when the user cancels or closes the dialog.
    /// </summary>
    public partial class SaveDialog : DialogWindow2
    {
        public SaveDialog()
        {
            InitializeComponent();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void DontSave_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
