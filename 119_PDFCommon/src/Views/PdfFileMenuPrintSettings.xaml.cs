using System.Windows.Controls;

namespace PDFCommon.Views
{
    /// <summary>
    /// The PDF programs' settings of the file menu's print page (PdfFactoryCreatorClass hands it out): print, the pages'
    /// scaling, the custom scale and printing as images, bound to the page's PdfPrintViewModel.
    /// </summary>
    public partial class PdfFileMenuPrintSettings : UserControl
    {
        public PdfFileMenuPrintSettings()
        {
            InitializeComponent();
        }
    }
}
