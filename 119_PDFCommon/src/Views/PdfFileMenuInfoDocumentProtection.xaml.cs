using System.Windows.Controls;

namespace PDFCommon.Views
{
    /// <summary>
    /// The PDF programs' document protection part of the file menu's info page (PdfFactoryCreatorClass hands it out).
    /// </summary>
    public partial class PdfFileMenuInfoDocumentProtection : UserControl
    {
        public PdfFileMenuInfoDocumentProtection()
        {
            InitializeComponent();
        }
    }
}
