using System.Collections.Generic;
using System.Windows.Controls;
using PDF.Controls;

namespace PDFCommon.ViewModels
{
    /// <summary>
    /// The Extract Pages dialog: the pages to extract, chosen as in the page selection dialog, and
    /// whether they are deleted from the document once extracted.
    /// </summary>
    public class ExtractPagesViewModel : PageSelectionViewModel
    {
        public ExtractPagesViewModel(PagedDocument document, IEnumerable<PageRange> selection)
            : base(document, selection)
        {
        }

        public bool DeleteAfterExtraction { get; set; }
    }
}
