/*
 * Holds the OCR options returned from the OCR options dialog: a Ranges value, start and end page
 * numbers, and the selected languages. The constructor stores the values exactly as given and does
 * no validation.
 */
using System.Collections.Generic;
using QuareFen.Framework.Wpf.DialogService;
using PDFCommon.ViewModels;

namespace PDFCommon.DialogServices.Results
{
    public class OCROptionsResult : IDialogResult
    {
        public OCROptionsResult(Ranges pagesRange, int startPage, int endPage, IEnumerable<string> selectedLanguages)
        {
            SelectedLanguages = selectedLanguages;
            Range = pagesRange;
            StartPage = startPage;
            EndPage = endPage;
        }

        public Ranges Range { get; }
        public int StartPage { get; }
        public int EndPage { get; }
        public IEnumerable<string> SelectedLanguages { get; }
    }
}
