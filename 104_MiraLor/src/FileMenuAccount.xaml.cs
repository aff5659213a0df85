using System.Windows.Controls;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for FileMenuAccount.xaml
    /// </summary>
    public partial class FileMenuAccount : UserControl
    {
        /// <summary>
        /// All content is defined in the XAML; the constructor only loads it.
        /// </summary>
        public FileMenuAccount()
        {
            InitializeComponent();
        }
    }
}
