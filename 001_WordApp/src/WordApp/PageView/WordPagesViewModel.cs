using System.Windows.Input;
using MiraLor;
using WordApp.BaseWordView;
using WordApp.Sidebars.Comments;

namespace WordApp.PageView
{
    /// <summary>
    /// The page view of a word document: the view that shows its pages, the editor commands that act
    /// on it, whether it shows the print preview, and the document's comments.
    /// </summary>
    public class WordPagesViewModel : ViewModelBase
    {
        private readonly WordDocumentViewModel documentViewModel;
        private bool inPrintPreviewMode;

        public WordPagesViewModel(WordDocumentViewModel documentViewModel, WordThreadedCommentsViewModel threadedCommentsVM)
        {
            this.documentViewModel = documentViewModel;
            ThreadedCommentsVM = threadedCommentsVM;
            DocumentEditorCommands = new WordDocumentEditorCommands();
        }

        public WordThreadedCommentsViewModel ThreadedCommentsVM { get; }

        public WordDocumentEditorCommands DocumentEditorCommands { get; }

        /// <summary>The view that shows the pages (a WordBaseView), set when the view is loaded.</summary>
        public object ActiveView { get; set; }

        public bool InPrintPreviewMode
        {
            get => inPrintPreviewMode;
            set => SetProperty(ref inPrintPreviewMode, value);
        }

        /// <summary>A comment can be added to a loaded document that may be changed, while no comment is edited.</summary>
        public bool CanInsertComment()
        {
            return documentViewModel.CanExecuteCommandWithFlags(CommandTypeFlags.ChangeCommand) && !ThreadedCommentsVM.IsEditingComment;
        }

        /// <summary>The paste options are shown: the paste commands ask again whether they can run with what the clipboard holds.</summary>
        public void NotifyPasteTypes()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>Opens the comments side bar with a new, empty comment in edit.</summary>
        public void InsertComment()
        {
            documentViewModel.CommentsSidebarExpanded = true;
            ThreadedCommentsVM.AddTemporaryThreadCommand.Execute(null);
        }
    }
}
