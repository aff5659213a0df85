/*
 * Builds the XAML layout of a settings control and opens a shortcuts settings window when its
 * shortcuts button is clicked.
 */
using OfficeSuite.Organizer.App.Windows;
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Views.ApplicationSettings
{
    /// <summary>
    /// Interaction logic for GeneralSettingsView.xaml
    /// </summary>
    public partial class GeneralSettingsView : UserControl
    {
        public GeneralSettingsView()
        {
            InitializeComponent();
        }

        private void ShortcutsButton_Click(object sender, RoutedEventArgs e)
        {
            var window = new ShortcutsSettingsWindow();
            // ShowDialog is modal, so the handler returns only once this window closes.
            window.ShowDialog();
        }
    }
}
