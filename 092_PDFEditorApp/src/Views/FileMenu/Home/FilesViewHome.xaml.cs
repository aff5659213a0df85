using System.Windows.Controls;

namespace PDFEditorApp.Views.FileMenu.Home
{
    /// <summary>
    /// Interaction logic for FilesViewHome.xaml
    /// </summary>
    public partial class FilesViewHome : UserControl
    {
        /// <summary>
        /// Lists cloud accounts and recent files; all content is defined in the XAML.
        /// </summary>
        public FilesViewHome()
        {
            InitializeComponent();
        }
    }
}
