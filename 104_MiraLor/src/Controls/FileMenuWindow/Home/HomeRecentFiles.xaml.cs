using System.Windows.Controls;

namespace MiraLor.Controls.FileMenuWindow.Home
{
    /// <summary>
    /// Interaction logic for HomeRecentFiles.xaml
    /// </summary>
    public partial class HomeRecentFiles : UserControl
    {
        /// <summary>
        /// Hosts only the shared-with-me browser, named SharedBrowser in the XAML.
        /// </summary>
        public HomeRecentFiles()
        {
            InitializeComponent();
        }
    }
}
