using System.Windows;
using System.Windows.Controls;

namespace PDF.Controls
{
    /// <summary>
    /// Interaction logic for MarkupDetailsView.xaml
    /// </summary>
    public partial class MarkupDetailsView : UserControl
    {
        /// <summary>
        /// Fields named in the XAML, such as Title and Contents, are wired up in
        /// InitializeComponent.
        /// </summary>
        public MarkupDetailsView()
        {
            InitializeComponent();
        }
    }
}
