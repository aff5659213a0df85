using System.Windows.Controls;

namespace PDFCommon.Views
{
    /// <summary>
    /// The PDF programs' preview of the file menu's print page (PdfFactoryCreatorClass hands it out): the page's
    /// PrintPreview, which reads the page's PdfPrintViewModel.
    /// </summary>
    public partial class PrintPreviewContainer : UserControl
    {
        public PrintPreviewContainer()
        {
            InitializeComponent();
        }
    }
}
