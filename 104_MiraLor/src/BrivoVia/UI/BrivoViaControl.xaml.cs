/*
 * Code-behind that only loads the control's XAML-defined content when constructed.
 */
using System.Windows.Controls;

namespace MiraLor.BrivoVia.UI
{
    public partial class BrivoViaControl : UserControl
    {
        public BrivoViaControl()
        {
            InitializeComponent();
        }
    }
}
