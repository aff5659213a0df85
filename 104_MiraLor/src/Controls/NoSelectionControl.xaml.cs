using System.Windows.Controls;

namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for NoSelectionControl.xaml
    /// </summary>
    public partial class NoSelectionControl : UserControl
    {
        public NoSelectionControl()
        {
            // Must run first; it builds the content declared in the XAML.
            InitializeComponent();
        }
    }
}
