/*
 * Code-behind whose only work is loading this control's XAML markup through InitializeComponent.
 */
using System.Windows.Controls;

namespace MiraLor.Context
{
    public partial class StrikethroughButton : UserControl
    {
        public StrikethroughButton()
        {
            InitializeComponent();
        }
    }
}
