/*
 * Code-behind for a WPF user control that only loads its XAML.
 */
using System.Windows.Controls;

namespace MiraLor.Controls.Dialogs.OneStep.OneOffFallback
{
    public partial class OneOffFallbackControl : UserControl
    {
        public OneOffFallbackControl()
        {
            InitializeComponent();
        }
    }
}
