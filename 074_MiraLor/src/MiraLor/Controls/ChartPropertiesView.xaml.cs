using System.Windows.Controls;

namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for ChartPropertiesView.xaml
    /// </summary>
    public partial class ChartPropertiesView : UserControl
    {
        public ChartPropertiesView()
        {
            InitializeComponent();
        }
    }
}
