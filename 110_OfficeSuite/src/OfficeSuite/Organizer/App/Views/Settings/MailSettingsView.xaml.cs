/*
 * Code-behind for the mail settings page. Its manage-signatures button opens the account signature
 * window modally with a null argument, and any exception is shown in a message box rather than
 * leaving the click handler.
 */
using OfficeSuite.Mail.Wpf.Windows;
using System;
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Views.Settings
{
    /// <summary>
    /// Interaction logic for MailSettingsView.xaml
    /// </summary>
    public partial class MailSettingsView : UserControl
    {
        public MailSettingsView()
        {
            InitializeComponent();
        }

        private void ManageSignatures_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var window = new AccountSignatureWindow(null);
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
