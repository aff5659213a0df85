using System;
using MiraLor;
using WordApp.BaseWordView;
using quarefen.wordbe;

namespace WordApp
{
    /// <summary>
    /// The view model of one text of the engine's document as the engine lays it out: the presentation
    /// (Model, the engine's WBEDocPresentation) and its editor (EditorView), which the document view
    /// model attaches when a document is loaded and drops when it closes, with the editing commands
    /// that act on that editor. The view that shows it (a WordBaseView) draws the editor.
    /// </summary>
    public class WordBasePresenterViewModel : ViewModelBase
    {
        private WBEDocPresentation model;

        public WordBasePresenterViewModel(WordDocumentViewModel documentViewModel, DocumentEditorTextId documentTextId)
        {
            DocumentViewModel = documentViewModel;
            DocumentTextId = documentTextId;
            DocumentEditorCommands = new WordDocumentEditorCommands(this);
            CurrentParagraphProperties = new DocProperties.ParagraphPropertiesViewModel(this);
            CurrentBulletProperties = new DocProperties.BulletPropertiesViewModel(this);
        }

        /// <summary>Raised after a change of the editor's content or view: the view draws it again.</summary>
        public event EventHandler ViewChanged;

        public WordDocumentViewModel DocumentViewModel { get; }

        public DocumentEditorTextId DocumentTextId { get; }

        /// <summary>The engine's presentation; null while no document is loaded.</summary>
        public WBEDocPresentation Model
        {
            get => model;
            private set => SetProperty(ref model, value);
        }

        /// <summary>The presentation's editor; null while no document is loaded.</summary>
        public EditorView Editor { get; private set; }

        public WordDocumentEditorCommands DocumentEditorCommands { get; }

        /// <summary>The properties of the selection's paragraphs that the editor sets.</summary>
        public DocProperties.ParagraphPropertiesViewModel CurrentParagraphProperties { get; }

        /// <summary>The bullets and numbering of the selection's paragraphs that the bullets and numbering dialogs show and the editor sets.</summary>
        public DocProperties.BulletPropertiesViewModel CurrentBulletProperties { get; }

        /// <summary>The view that shows the presentation (a WordBaseView), set when the view is loaded.</summary>
        public object ActiveView { get; set; }

        internal void Attach(WBEDocPresentation presentation)
        {
            Detach();
            Editor = presentation.getEditorView();
            Model = presentation;
            DocumentEditorCommands.Refresh();
            OnViewChanged();
        }

        internal void Detach()
        {
            WBEDocPresentation presentation = Model;
            Editor = null;
            Model = null;
            presentation?.Dispose();
            OnViewChanged();
        }

        /// <summary>Runs a change on the editor: the document is then modified and its view drawn again.</summary>
        internal void Change(Action<EditorView> change)
        {
            if (Editor == null)
                return;

            change(Editor);
            DocumentViewModel.IsModified = true;
            DocumentEditorCommands.Refresh();
            OnViewChanged();
        }

        /// <summary>Runs a change of the editor's view only (zoom, page, preview): the view is drawn again.</summary>
        internal void ChangeView(Action<EditorView> change)
        {
            if (Editor == null)
                return;

            change(Editor);
            OnViewChanged();
        }

        protected void OnViewChanged() => ViewChanged?.Invoke(this, EventArgs.Empty);
    }
}
