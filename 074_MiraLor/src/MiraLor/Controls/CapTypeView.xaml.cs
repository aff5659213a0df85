using System.Windows.Controls;

namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for CapTypeView.xaml
    /// </summary>
    public partial class CapTypeView : UserControl
    {
        /// <summary>
        /// View for the line cap choice.
        /// </summary>
        public CapTypeView()
        {
            InitializeComponent();
        }
    }
}
