using System.Windows.Controls;

namespace PDFCommon.Views.MenuBar
{
    /// <summary>
    /// Interaction logic for PdfMenu.xaml
    /// </summary>
    public partial class PdfMenu
    {
        /// <summary>
        /// Menu items are declared in the XAML.
        /// </summary>
        public PdfMenu()
        {
            InitializeComponent();
        }
    }
}
