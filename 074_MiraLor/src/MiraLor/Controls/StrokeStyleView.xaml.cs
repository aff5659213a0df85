using System.Windows.Controls;

namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for StrokeStyleView.xaml
    /// </summary>
    public partial class StrokeStyleView : UserControl
    {
        /// <summary>
        /// View for the dash style choice.
        /// </summary>
        public StrokeStyleView()
        {
            InitializeComponent();
        }
    }
}
