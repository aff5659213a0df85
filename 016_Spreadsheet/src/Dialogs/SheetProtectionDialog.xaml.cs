/*
 * Password dialog for sheet protection. OK is enabled only while both password boxes match, and
 * accepting copies the password into UserPassword for the caller.
 */
using System.Windows;
using System.Windows.Controls;
using QuareFen.Wpf.Dialogs;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for SheetProtectionDialog.xaml
    /// </summary>
    public partial class SheetProtectionDialog
    {
        internal string UserPassword { get; set; }

        public SheetProtectionDialog()
        {
            InitializeComponent();
        }

        private void OnPassChanged(object sender, RoutedEventArgs e)
        {
            // Rechecked on each change to either box; two empty boxes also count as matching.
            xButtonOk.IsEnabled = xPassword.Password == xPasswordRepeat.Password;
        }

        private void OnButtonCancel(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void OnButtonOK(object sender, RoutedEventArgs e)
        {
            // Stored before DialogResult is set, since setting it closes the dialog.
            UserPassword = xPassword.Password;
            this.DialogResult = true;
        }
    }
}
