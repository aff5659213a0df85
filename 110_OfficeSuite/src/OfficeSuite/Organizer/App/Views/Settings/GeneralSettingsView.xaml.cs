/*
 * Code-behind for the general settings page, whose shortcuts button opens the shortcuts settings
 * window as a modal dialog.
 */
using MiraLor;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Controls;
using OfficeSuite.Organizer.Wpf.Contracts.Themes;
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Views.Settings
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
            var window = new Windows.ShortcutsSettingsWindow();
            // ShowDialog blocks this click handler until the shortcuts window closes.
            window.ShowDialog();
        }
    }
}
