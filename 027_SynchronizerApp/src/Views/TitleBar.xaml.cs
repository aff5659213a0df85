/*
 * Only loads this user control's markup through InitializeComponent; there is no other logic.
 */
using System.Windows.Controls;

namespace SynchronizerApp.Views
{
    public partial class TitleBar : UserControl
    {
        public TitleBar()
        {
            InitializeComponent();
        }
    }
}
