/*
 * Holds OCR options: a Ranges value, start and end pages, and the selected languages. The language
 * sequence is stored as given, not copied. OCRPerformDialogParameters carries this object on to
 * the progress dialog.
 */
using QuareFen.Framework.Wpf.DialogService;
using PDFCommon.ViewModels;
using System;
using System.Collections.Generic;

namespace PDFCommon.DialogServices.Results
{
    public class OCROptionsResult : IDialogResult
    {
        public OCROptionsResult(Ranges pagesRange, int startPage, int endPage, IEnumerable<string> selectedLanguages)
        {
            SelectedLanguages = selectedLanguages;
            Range          = pagesRange;
            StartPage      = startPage;
            EndPage        = endPage;
        }

        public Ranges Range { get; }
        public int StartPage { get; }
        public int EndPage { get; }
        public IEnumerable<string> SelectedLanguages { get; }
    }
}
