/*
 * Code-behind for a print settings view that only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Views.FileMenu
{
    public partial class PrintSettingsView
    {
        public PrintSettingsView()
        {
            InitializeComponent();
        }
    }
}
