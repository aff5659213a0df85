using System.Windows.Input;
using MiraLor;
using WordApp.Sidebars.Comments;
using quarefen.wordbe;

namespace WordApp.PageView
{
    /// <summary>
    /// The page view of a word document: the presentation of its main text (WordBasePresenterViewModel,
    /// with the editor that the editing commands act on), whether it shows the print preview, and the
    /// document's comments.
    /// </summary>
    public class WordPagesViewModel : WordBasePresenterViewModel
    {
        private bool inPrintPreviewMode;

        public WordPagesViewModel(WordDocumentViewModel documentViewModel, WordThreadedCommentsViewModel threadedCommentsVM)
            : base(documentViewModel, DocumentEditorTextId.mainText)
        {
            ThreadedCommentsVM = threadedCommentsVM;
            ZoomFitPage = new DelegateCommand(() => ChangeView(editor => editor.zoomFitPage()), () => Editor != null);
            NextPageCommand = new DelegateCommand(() => ChangeView(editor => editor.goToNextPage()), () => Editor != null);
            PreviousPageCommand = new DelegateCommand(() => ChangeView(editor => editor.goToPreviousPage()), () => Editor != null);
        }

        /// <summary>The editor's zoom (1 is 100%); 1 while no document is loaded.</summary>
        public float ZoomScale
        {
            get => Editor?.getZoom() ?? 1f;
            set => ChangeView(editor => editor.setZoom(value));
        }

        /// <summary>Zooms so that a whole page fits the view.</summary>
        public ICommand ZoomFitPage { get; }

        public ICommand NextPageCommand { get; }

        public ICommand PreviousPageCommand { get; }

        public WordThreadedCommentsViewModel ThreadedCommentsVM { get; }

        public bool InPrintPreviewMode
        {
            get => inPrintPreviewMode;
            set => SetProperty(ref inPrintPreviewMode, value);
        }

        /// <summary>A comment can be added to a loaded document that may be changed, while no comment is edited.</summary>
        public bool CanInsertComment()
        {
            return DocumentViewModel.CanExecuteCommandWithFlags(CommandTypeFlags.ChangeCommand) && !ThreadedCommentsVM.IsEditingComment;
        }

        /// <summary>The paste options are shown: the paste commands ask again whether they can run with what the clipboard holds.</summary>
        public void NotifyPasteTypes()
        {
            DocumentEditorCommands.PasteCommand.RaiseCanExecuteChanged();
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>Opens the comments side bar with a new, empty comment in edit.</summary>
        public void InsertComment()
        {
            DocumentViewModel.CommentsSidebarExpanded = true;
            ThreadedCommentsVM.AddTemporaryThreadCommand.Execute(null);
        }
    }
}
