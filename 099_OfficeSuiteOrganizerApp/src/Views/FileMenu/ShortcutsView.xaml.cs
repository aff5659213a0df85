/*
 * Code-behind for a user control that only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Views.FileMenu
{
    public partial class ShortcutsView : UserControl
    {
        public ShortcutsView()
        {
            InitializeComponent();
        }
    }
}
