using System.Windows.Controls;

namespace PDFApp.Controls
{
    /// <summary>
    /// Interaction logic for PageSelectionControl.xaml
    /// </summary>
    public partial class PageSelectionControl : UserControl
    {
        public PageSelectionControl()
        {
            // Markup only; the radio buttons and range text box are read by name from outside.
            InitializeComponent();
        }
    }
}
