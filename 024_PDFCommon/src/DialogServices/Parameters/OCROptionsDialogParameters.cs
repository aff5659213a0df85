/*
 * Passes the document's page count and a string naming what triggered the OCR options dialog into
 * that dialog.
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
