/*
 * Code-behind whose only work is InitializeComponent, which loads the control's markup.
 */
using System.Windows.Controls;

namespace SynchronizerApp.Views
{
    public partial class UsedSpaceView : UserControl
    {
        public UsedSpaceView()
        {
            InitializeComponent();
        }
    }
}
