/*
 * Code-behind for the shared-with-me home screen control; it only loads its markup.
 */
namespace MiraLor
{
    using System.Windows.Controls;
    public partial class HomeScreenSharedWithMeUserControl : UserControl
    {
        public HomeScreenSharedWithMeUserControl()
        {
            InitializeComponent();
        }
    }
}
