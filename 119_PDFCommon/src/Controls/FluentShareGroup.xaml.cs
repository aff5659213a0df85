/*
 * Code-behind for a WPF user control; all of its visual content and behavior comes from the
 * markup, which the constructor loads through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace PDFCommon.Controls
{
    /// <summary>
    /// Interaction logic for FluentShareGroup.xaml
    /// </summary>
    public partial class FluentShareGroup : UserControl
    {
        public FluentShareGroup()
        {
            this.InitializeComponent();
        }
    }
}
