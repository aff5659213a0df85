using System.Windows;
using QuareFen.Localization.Resources;
using QuareFen.Wpf.Dialogs;

namespace OfficeSuite.Mail.Wpf.Windows
{
    /// <summary>
    /// The compose window's custom table dialog: the number of rows and columns, on an
    /// <c>InsertTableControlViewModel</c> as its DataContext. It closes with true once both are valid.
    /// </summary>
    public partial class InsertTableDialog : DialogWindow2
    {
        public InsertTableDialog()
        {
            InitializeComponent();
            Title = SharedStrings.InsertTableDialogTitle;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (insertTableControl.ValidateInput())
            {
                DialogResult = true;
            }
        }
    }
}
