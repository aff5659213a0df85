using System.Windows.Controls;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for FileMenuShare.xaml
    /// </summary>
    public partial class FileMenuShare : UserControl
    {
        /// <summary>
        /// This class only loads its markup; the visible content comes from the XAML file.
        /// </summary>
        public FileMenuShare()
        {
            InitializeComponent();
        }
    }
}
