using Spreadsheet.ViewModels.ThreadedComments;

namespace Spreadsheet.ViewModels
{
    public partial class DocumentViewModel
    {
        private SheetsRootThreadedCommentsViewModel threadedCommentsViewModel;

        /// <summary>
        /// The workbook's threaded comments: the threads of the comments side bar and the one that floats beside a cell;
        /// from its making on it follows the workbook's events (sheets, selection, comments, the application's closing).
        /// </summary>
        public SheetsRootThreadedCommentsViewModel ThreadedCommentsViewModel
        {
            get
            {
                if (threadedCommentsViewModel == null)
                {
                    threadedCommentsViewModel = new SheetsRootThreadedCommentsViewModel();
                    threadedCommentsViewModel.AttachToEvents();
                }
                return threadedCommentsViewModel;
            }
        }
    }
}
