/*
 * Code-behind for a user control that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace MiraLor.Controls
{
    public partial class ShapeEditPanel : UserControl
    {
        public ShapeEditPanel()
        {
            InitializeComponent();
        }
    }
}
