using System;
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Views.ApplicationSettings
{
    public partial class CalendarSettingsView : UserControl
    {
        public CalendarSettingsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens signature management as a modal dialog with a null argument.
        /// </summary>
        private void ManageSignatures_Click(object sender, RoutedEventArgs e)
        {
            // Any exception from creating or showing the window is caught and shown to the user,
            // so the settings view stays open.
            try
            {
                var w = new OfficeSuite.Mail.Wpf.Windows.AccountSignatureWindow(null);
                w.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Signatures", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
