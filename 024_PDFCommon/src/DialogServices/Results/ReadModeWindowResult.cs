/*
 * Returns content and a current page, matching the Content and CurrentPage fields of
 * ReadModeWidnowParameters.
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
