/*
 * Carries what the OCR dialog needs: the chosen OCR options, the page count and the languages to
 * download. The language sequence is copied once into a new list, so later changes to the caller's
 * collection don't reach the dialog.
 */
using QuareFen.Framework.Wpf.DialogService;
using PDFCommon.DialogServices.Results;
using System.Collections.Generic;

namespace PDFCommon.DialogServices.Parameters
{
    public class OCRPerformDialogParameters : IDialogParameters
    {
        public OCRPerformDialogParameters(OCROptionsResult ocrOptions, int numberOfPages, IEnumerable<string> languagesToDownload)
        {
            this.Options = ocrOptions;
            this.NumberOfPages = numberOfPages;
            this.LanguagesToDownload = new List<string>(languagesToDownload);
        }

        public OCROptionsResult Options { get; }

        public int NumberOfPages { get; }

        public List<string> LanguagesToDownload { get; }
    }
}
