/*
 * Code-behind for a WPF user control whose constructor only loads the content declared in its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace PDFCommon.Controls
{
    public partial class ActionsControl : UserControl
    {

        public ActionsControl()
        {
            InitializeComponent();
        }
    }
}
