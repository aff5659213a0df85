using Spreadsheet.ViewModels.ThreadedComments;

namespace Spreadsheet.ViewModels
{
    public partial class DocumentViewModel
    {
        private SheetsRootThreadedCommentsViewModel threadedCommentsViewModel;

        /// <summary>The workbook's threaded comments: the threads of the comments side bar and the one that floats beside a cell.</summary>
        public SheetsRootThreadedCommentsViewModel ThreadedCommentsViewModel => threadedCommentsViewModel ??= new SheetsRootThreadedCommentsViewModel();
    }
}
