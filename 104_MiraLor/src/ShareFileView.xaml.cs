/*
 * Code-behind for a user control that only loads its XAML content.
 */
using System.Windows.Controls;

namespace MiraLor
{
    public partial class ShareFileView : UserControl
    {
        public ShareFileView()
        {
            this.InitializeComponent();
        }
    }
}
