/*
 * Code-behind for the file-menu settings view; the constructor only loads the XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace MiraLor.Controls.FileMenuWindow.Settings
{
    /// <summary>
    /// Interaction logic for FileMenuSettingView.xaml
    /// </summary>
    public partial class FileMenuSettingView : UserControl
    {
        public FileMenuSettingView()
        {
            InitializeComponent();
        }
    }
}
