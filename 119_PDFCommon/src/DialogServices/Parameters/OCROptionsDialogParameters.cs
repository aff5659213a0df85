/*
 * Carries a page count and a caller-supplied TriggeredBy string into the OCR options dialog;
 * PdfDialogService.ShowOCROptionsDialog hands it to the dialog's view model.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace PDFCommon.DialogServices.Parameters
{
    public class OCROptionsDialogParameters : IDialogParameters
    {
        public OCROptionsDialogParameters(int numberOfPages, string triggeredBy)
        {
            NumberOfPages = numberOfPages;
            TriggeredBy = triggeredBy;
        }

        public int NumberOfPages { get; }

        public string TriggeredBy { get; }
    }
}
