/*
 * Code-behind for a launcher user control that only loads its XAML markup.
 */
using System.Windows.Controls;

namespace OfficeSuite.ApplicationLauncher.Controls
{
    public partial class LauncherMainPage : UserControl
    {
        public LauncherMainPage()
        {
            InitializeComponent();
        }
    }
}
