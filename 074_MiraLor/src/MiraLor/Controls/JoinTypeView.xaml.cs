using System.Windows.Controls;

namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for JoinTypeView.xaml
    /// </summary>
    public partial class JoinTypeView : UserControl
    {
        /// <summary>
        /// View for the line join choice.
        /// </summary>
        public JoinTypeView()
        {
            InitializeComponent();
        }
    }
}
