namespace OfficeSuite.Organizer.App.Views.Settings;

using System;
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Mail.Wpf.Windows;

/// <summary>
/// Interaction logic for MailSettingsView.xaml.
/// Settings user control to configure mail specific settings.
/// </summary>
public partial class MailSettingsView : UserControl
{
    public MailSettingsView()
    {
        this.InitializeComponent();
    }

    private void ManageSignatures_Click(object sender, RoutedEventArgs e)
    {
        try {
            var window = new AccountSignatureWindow(null);
            // Opens the same signature window as the calendar page; ShowDialog blocks until it is
            // closed.
            window.ShowDialog();
        } catch (Exception ex) {
            System.Diagnostics.Trace.TraceError(ex.ToString());
            MessageBox.Show(ex.Message);
        }
    }
}
