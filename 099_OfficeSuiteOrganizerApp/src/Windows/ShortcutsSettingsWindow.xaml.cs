using System.Windows;
using System.Windows.Controls;
using QuareFen.Wpf.Dialogs;

namespace OfficeSuite.Organizer.App.Windows
{
    /// <summary>
    /// Interaction logic for ShortcutsSettingsWindow.xaml
    /// </summary>
    public partial class ShortcutsSettingsWindow : DialogWindow2
    {
        public ShortcutsSettingsWindow()
        {
            InitializeComponent();
        }
    }
}
