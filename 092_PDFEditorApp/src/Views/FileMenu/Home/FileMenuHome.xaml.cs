using System.Windows.Controls;
using MiraLor.Css;

namespace PDFEditorApp.Views.FileMenu.Home
{
    /// <summary>
    /// Interaction logic for FileMenuHome.xaml
    /// </summary>
    public partial class FileMenuHome : UserControl
    {
        /// <summary>
        /// Hosts the home page: recent and cloud files on the left, the tools panel in the narrower
        /// right column.
        /// </summary>
        public FileMenuHome()
        {
            InitializeComponent();
        }
    }
}
