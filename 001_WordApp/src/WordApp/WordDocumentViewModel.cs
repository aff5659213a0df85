using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using CommonServiceLocator;
using MiraLor;
using MiraLor.Controls.FileMenuWindow.Info;
using MiraLor.DialogServices;
using MiraLor.LockedFeatures;
using MiraLor.ViewModels;
using QuareFen.Logging;
using WordApp.PageView;
using WordApp.Sidebars.Comments;
using quarefen.wordbe;

namespace WordApp
{
    /// <summary>
    /// The word processor's document: what WordWindow reads and commands (its page view with the
    /// comments, undo and redo, the editing restriction, the web view and the comments side bar), on
    /// 104's OfficeDocumentViewModel, which keeps its file. The document itself is the engine's
    /// (MainWordDocument, WBEWordDocument of the native WordBEDotNet, which is not rebuilt): a new
    /// document is made, opened, saved, protected, restricted and exported by it, and its main text
    /// is shown and edited through the page view's presentation and editor.
    /// </summary>
    public class WordDocumentViewModel : OfficeDocumentViewModel, ICurrentAuthorProvider
    {
        private bool commentsSidebarExpanded;
        private bool inWebView;

        public WordDocumentViewModel(DocumentViewModelDependencies dependencies) : base(dependencies)
        {
            PagesViewModel = new WordPagesViewModel(this,
                new WordThreadedCommentsViewModel(this, ServiceLocator.Current.GetInstance<IMessageBoxDialogService>()));
        }

        /// <summary>The engine's document; null while none is loaded.</summary>
        public WBEWordDocument MainWordDocument { get; private set; }

        public WordPagesViewModel PagesViewModel { get; }

        /// <summary>The view model of the main text: the page view.</summary>
        public WordPagesViewModel MainTextViewModel => PagesViewModel;

        /// <summary>The view model that shows the document now: the page view.</summary>
        public WordPagesViewModel ActiveViewModel => PagesViewModel;

        /// <summary>The view model whose editor takes the editing commands: the page view.</summary>
        public WordPagesViewModel ActiveEditingViewModel => PagesViewModel;

        /// <summary>True once a document is loaded (new, opened or recovered) and until it is closed.</summary>
        public bool hasDocument => MainWordDocument != null;

        /// <summary>The document may only be read: the user's view mode or a read-only file.</summary>
        public bool InViewMode => ApplicationMode.ViewMode.IsViewMode || IsReadOnly;

        public bool HasRestriction => MainWordDocument != null && MainWordDocument.getEditRestriction() != EditRestrictionType.None;

        public bool CommentsSidebarExpanded
        {
            get => commentsSidebarExpanded;
            set => SetProperty(ref commentsSidebarExpanded, value);
        }

        public bool InWebView
        {
            get => inWebView;
            private set => SetProperty(ref inWebView, value);
        }

        OfficeAuthorModel ICurrentAuthorProvider.CurrentAuthor =>
            new OfficeAuthorModel { Name = CurrentAuthor, Description = CurrentAuthor, Type = AuthorType.Windows };

        /// <summary>
        /// Whether a command of these kinds may run now: nothing runs while a save runs (WordWindow
        /// counts that as its running task); a loading command runs otherwise; the others need a
        /// loaded document, where a read runs always and a change needs a document that is not in
        /// view mode and, when restricted to filling its forms, a command allowed there.
        /// </summary>
        public bool CanExecuteCommandWithFlags(CommandTypeFlags flags)
        {
            if (IsSaving)
                return false;
            if ((flags & CommandTypeFlags.LoadingCommand) != 0)
                return true;
            if (!hasDocument)
                return false;
            if ((flags & CommandTypeFlags.ReadCommand) != 0)
                return true;
            if (InViewMode)
                return false;
            return !HasRestriction || (flags & CommandTypeFlags.ChangeInFillForms) != 0;
        }

        public bool HasComments() => PagesViewModel.ThreadedCommentsVM.HasComments;

        public void ToggleCommentsSidebarExpanded() => CommentsSidebarExpanded = !CommentsSidebarExpanded;

        public bool CanSwitchPageWebView() => hasDocument && !PagesViewModel.InPrintPreviewMode;

        /// <summary>Shows the pages as they print (for printing, or for an export to PDF) in the page view, or the editing view again.</summary>
        public void SetPrintPreviewMode(bool inPrintPreview, bool forPrint)
        {
            PagesViewModel.InPrintPreviewMode = inPrintPreview;
            PagesViewModel.ChangeView(editor => editor.setPrintPreviewMode(inPrintPreview, forPrint));
        }

        /// <summary>Switches between the page view and the web view (the text without pages), which the editor lays out.</summary>
        public void SwitchPageWebView()
        {
            InWebView = !InWebView;
            PagesViewModel.ChangeView(editor => editor.setLayoutMode(InWebView));
        }

        /// <summary>Restricts the editing of the document to the given kind, removable with the password; the engine's document keeps it.</summary>
        public void RestrictDocument(EditRestrictionType restrictionType, string password)
        {
            MainWordDocument.setEditRestriction(restrictionType, password ?? string.Empty);
            IsModified = true;
        }

        /// <summary>Removes the restriction when the password is the one it was set with.</summary>
        public bool RemoveRestriction(string password)
        {
            if (!HasRestriction || !MainWordDocument.removeEditRestriction(password ?? string.Empty))
                return false;

            IsModified = true;
            return true;
        }

        /// <summary>Protects the document with the password that opening it will ask for; the engine's document keeps it.</summary>
        public override void ProtectDocument(string password)
        {
            MainWordDocument.protectDocument(password);
            HasProtection = MainWordDocument.isPasswordProtected();
            IsModified = true;
        }

        /// <summary>False for a wrong password, which leaves the protection as it is.</summary>
        public override bool RemoveProtection(string password)
        {
            if (!MainWordDocument.removeProtection(password))
                return false;

            HasProtection = MainWordDocument.isPasswordProtected();
            IsModified = true;
            return true;
        }

        public bool CanUndo() => PagesViewModel.Editor?.canUndo() == true;

        public void Undo() => PagesViewModel.Change(editor => editor.undo());

        public bool CanRedoRepeat() => PagesViewModel.Editor?.canRedoRepeat() == true;

        public void RedoRepeat() => PagesViewModel.Change(editor => editor.redoRepeat());

        /// <summary>The document may close while no save runs.</summary>
        public bool CanClose() => !IsSaving;

        public void LogCanCloseDisabledReason()
        {
            Log.WriteRelease(nameof(WordDocumentViewModel), "Close refused: the document is being saved");
        }

        /// <summary>No local auto-save synchronizer runs (LocalAutoSaveFileSyncronizer stays out: nothing starts it).</summary>
        public Task StopLocalAutoSaveSynchronizer() => Task.CompletedTask;

        public override void LoadDocumentProperties(BindingList<FileMenuInfoPropertyViewModel> properties) => LoadFileProperties(properties);

        protected override Task New(string tempFolder)
        {
            LoadDocument(new WBEWordDocument(tempFolder));
            return Task.CompletedTask;
        }

        /// <summary>The engine reads the file; its type is its extension, with the dot, as the save formats have it.</summary>
        protected override Task<string> OpenAsync(string filepath, string tempDir)
        {
            var document = new WBEWordDocument(tempDir);
            if (!document.openDocument(filepath))
            {
                document.Dispose();
                throw new IOException("The document engine could not read " + filepath);
            }

            LoadDocument(document);
            return Task.FromResult(Path.GetExtension(filepath).ToLowerInvariant());
        }

        protected override Task<string> OpenTemplateAsync(string filePath, string tempDir) => OpenAsync(filePath, tempDir);

        protected override Task RecoverAsync(string filepath, string tempDir) => OpenAsync(filepath, tempDir);

        protected override Task<string> SaveAsAsync(string filepath, string fileType, string selectedSaveExtension = "")
        {
            WriteDocumentTo(filepath, fileType);
            return Task.FromResult(fileType);
        }

        protected override Task SaveCopyCoreAsync(string fileName, string fileType)
        {
            WriteDocumentTo(fileName, fileType);
            return Task.CompletedTask;
        }

        protected override Task ExportToPdfAsync(string filepath) => ExportToPdfAsync(filepath, null);

        /// <summary>
        /// The engine writes the PDF: the pages and markups of the export page's settings (ExportToPDFSettings), or its
        /// page ranges, or all; with the watermark while Export To PDF is locked (a free user who went on from the
        /// locked-feature dialog "with watermark").
        /// </summary>
        protected override Task ExportToPdfAsync(string filepath, object parameter)
        {
            var settings = parameter as ExportToPDFSettings;
            string pages = FormatPages(settings?.PageRanges ?? parameter as List<PageRange>);
            bool watermark = ServiceLocator.Current.GetInstance<IFeatureLocker>().ShouldLock("Export To PDF");
            if (MainWordDocument == null || !MainWordDocument.exportToPdf(filepath, pages, settings?.PrintMarkups ?? true, watermark))
                throw new IOException("The document engine could not write " + filepath);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The pages to print, laid out by the engine and written as an XPS document; with the watermark while Print is
        /// locked (a free user who went on from the locked-feature dialog "with watermark").
        /// </summary>
        internal void ExportToXps(string filepath, List<PageRange> pageRanges, bool printMarkups)
        {
            bool watermark = ServiceLocator.Current.GetInstance<IFeatureLocker>().ShouldLock("Print");
            if (MainWordDocument == null || !MainWordDocument.exportToXps(filepath, FormatPages(pageRanges), printMarkups, watermark))
                throw new IOException("The document engine could not write " + filepath);
        }

        internal int PagesCount => MainWordDocument?.getPagesCount() ?? 0;

        protected override string NewFileFormat => "New Document {0}.docx";

        protected override void Close()
        {
            PagesViewModel.Detach();
            PagesViewModel.ThreadedCommentsVM.LoadComments(null);
            MainWordDocument?.Dispose();
            MainWordDocument = null;
        }

        private void LoadDocument(WBEWordDocument document)
        {
            Close();
            MainWordDocument = document;
            HasProtection = document.isPasswordProtected();
            MiraLor.Controls.AllShapes.AutoShapes = document.getAutoShapes();
            PagesViewModel.Attach(document.createPresentation(DocumentEditorTextId.mainText));
            if (InWebView)
                PagesViewModel.ChangeView(editor => editor.setLayoutMode(true));
            PagesViewModel.ThreadedCommentsVM.LoadComments(PagesViewModel.Editor);
        }

        /// <summary>
        /// The engine writes the document; with no engine document (none loaded) or when the engine
        /// can't write it, the save fails, so a document that isn't written is never reported saved.
        /// </summary>
        private void WriteDocumentTo(string filepath, string fileType)
        {
            if (MainWordDocument == null || !MainWordDocument.saveDocument(filepath, fileType))
                throw new IOException("The document engine could not write " + filepath);
        }

        /// <summary>The engine's form of page ranges: "1-3,5"; empty for all pages.</summary>
        private static string FormatPages(List<PageRange> pageRanges)
        {
            return pageRanges == null ? string.Empty
                : string.Join(",", pageRanges.Select(range => range.PageFrom == range.PageTo ? range.PageFrom.ToString() : range.PageFrom + "-" + range.PageTo));
        }
    }
}
