/*
 * Dialog result of the read-mode window, carrying a content object and a current page number like
 * those in ReadModeWidnowParameters.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace PDFCommon.DialogServices.Results
{
    public class ReadModeWindowResult : IDialogResult
    {
        public ReadModeWindowResult(object content, int currentPage)
        {
            Content = content;
            CurrentPage = currentPage;
        }

        public object Content { get; }
        public int CurrentPage { get; }
    }
}
