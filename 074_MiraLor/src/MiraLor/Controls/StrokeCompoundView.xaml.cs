using System.Windows.Controls;

namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for StrokeCompoundView.xaml
    /// </summary>
    public partial class StrokeCompoundView : UserControl
    {
        /// <summary>
        /// View for the compound line choice.
        /// </summary>
        public StrokeCompoundView()
        {
            InitializeComponent();
        }
    }
}
