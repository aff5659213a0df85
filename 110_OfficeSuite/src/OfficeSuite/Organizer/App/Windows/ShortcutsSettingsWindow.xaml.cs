/*
 * Code-behind for the shortcuts settings dialog that only loads its XAML;
 * ShortcutsSettingsWindowService is parameterised with this window type.
 */
using QuareFen.Wpf.Dialogs;
using OfficeSuite.Contacts.Common;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Utils;
using System.Windows;

namespace OfficeSuite.Organizer.App.Windows
{
    /// <summary>
    /// Interaction logic for ShortcutsSettingsWindow.xaml
    /// </summary>
    public partial class ShortcutsSettingsWindow : DialogWindow
    {

        public ShortcutsSettingsWindow()
        {
            InitializeComponent();
        }
    }
}
