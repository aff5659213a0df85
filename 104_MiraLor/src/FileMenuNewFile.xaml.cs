/*
 * Code-behind for the New file view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace MiraLor
{
    public partial class FileMenuNewFile : UserControl
    {
        public FileMenuNewFile()
        {
            InitializeComponent();
        }
    }
}
