/*
 * Input for the OCR progress dialog: the chosen OCR options, the page count and the languages
 * still to download.
 */
using System.Collections.Generic;
using QuareFen.Framework.Wpf.DialogService;
using PDFCommon.DialogServices.Results;

namespace PDFCommon.DialogServices.Parameters
{
    public class OCRPerformDialogParameters : IDialogParameters
    {
        public OCRPerformDialogParameters(OCROptionsResult ocrOptions, int numberOfPages, IEnumerable<string> languagesToDownload)
        {
            Options = ocrOptions;
            NumberOfPages = numberOfPages;
            // The languages are copied into a new list, so later changes to the source sequence
            // are not seen. A null sequence throws here.
            LanguagesToDownload = new List<string>(languagesToDownload);
        }

        public OCROptionsResult Options { get; }
        public int NumberOfPages { get; }
        public List<string> LanguagesToDownload { get; }
    }
}
