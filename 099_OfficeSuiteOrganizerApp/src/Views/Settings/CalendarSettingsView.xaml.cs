/*
 * Hosts the calendar settings page and its signature management handler, which opens the signature
 * window as a modal dialog and turns any failure into a trace entry and an error box captioned
 * "Signatures".
 */
namespace OfficeSuite.Organizer.App.Views.Settings;

using System;
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Mail.Wpf.Windows;

/// <summary>
/// Interaction logic for CalendarSettingsView.xaml.
/// Settings user control to configure calendar specific settings.
/// </summary>
public partial class CalendarSettingsView : UserControl
{
    public CalendarSettingsView()
    {
        this.InitializeComponent();
    }

    private void ManageSignatures_Click(object sender, RoutedEventArgs e)
    {
        try {
            var window = new AccountSignatureWindow(null);
            window.ShowDialog();
        } catch (Exception ex) {
            // The full exception text, with its stack trace, goes to trace output, while the user
            // sees only the message.
            System.Diagnostics.Trace.TraceError(ex.ToString());
            MessageBox.Show(ex.Message, "Signatures", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
