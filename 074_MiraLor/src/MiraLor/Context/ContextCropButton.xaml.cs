/*
 * Code-behind for a button-like user control that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace MiraLor.Context
{
    public partial class ContextCropButton : UserControl
    {
        public ContextCropButton()
        {
            InitializeComponent();
        }
    }
}
