using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using CommonServiceLocator;
using MiraLor;
using MiraLor.Controls.FileMenuWindow.Info;
using MiraLor.DialogServices;
using MiraLor.ViewModels;
using OfficeSuite.Localization;
using QuareFen.Logging;
using WordApp.PageView;
using WordApp.Sidebars.Comments;
using quarefen.wordbe;

namespace WordApp
{
    /// <summary>
    /// The word processor's document: what WordWindow reads and commands (its page view with the
    /// comments, undo and redo, the editing restriction, the web view and the comments side bar), on
    /// 104's OfficeDocumentViewModel, which keeps its file. The document engine (WordBEDotNet) is a
    /// native renderer that is not rebuilt and has no document wrapper in any part: here the file is
    /// kept as it is on disk (an open reads its type from its extension, a save copies it) and there
    /// is no edit to undo.
    /// </summary>
    public class WordDocumentViewModel : OfficeDocumentViewModel, ICurrentAuthorProvider
    {
        private bool documentLoaded;
        private bool commentsSidebarExpanded;
        private bool inWebView;
        private EditRestrictionType restriction = EditRestrictionType.None;
        private string restrictionPassword;

        public WordDocumentViewModel(DocumentViewModelDependencies dependencies) : base(dependencies)
        {
            PagesViewModel = new WordPagesViewModel(this,
                new WordThreadedCommentsViewModel(this, ServiceLocator.Current.GetInstance<IMessageBoxDialogService>()));
        }

        public WordPagesViewModel PagesViewModel { get; }

        /// <summary>The view model of the main text: the page view.</summary>
        public WordPagesViewModel MainTextViewModel => PagesViewModel;

        /// <summary>The view model that shows the document now: the page view.</summary>
        public WordPagesViewModel ActiveViewModel => PagesViewModel;

        /// <summary>The view model whose editor takes the editing commands: the page view.</summary>
        public WordPagesViewModel ActiveEditingViewModel => PagesViewModel;

        /// <summary>True once a document is loaded (new, opened or recovered) and until it is closed.</summary>
        public bool hasDocument => documentLoaded;

        /// <summary>The document may only be read: the user's view mode or a read-only file.</summary>
        public bool InViewMode => ApplicationMode.ViewMode.IsViewMode || IsReadOnly;

        public bool HasRestriction => restriction != EditRestrictionType.None;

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
            if (!documentLoaded)
                return false;
            if ((flags & CommandTypeFlags.ReadCommand) != 0)
                return true;
            if (InViewMode)
                return false;
            return !HasRestriction || (flags & CommandTypeFlags.ChangeInFillForms) != 0;
        }

        public bool HasComments() => PagesViewModel.ThreadedCommentsVM.HasComments;

        public void ToggleCommentsSidebarExpanded() => CommentsSidebarExpanded = !CommentsSidebarExpanded;

        public bool CanSwitchPageWebView() => documentLoaded && !PagesViewModel.InPrintPreviewMode;

        /// <summary>Switches between the page view and the web view (the text without pages).</summary>
        public void SwitchPageWebView() => InWebView = !InWebView;

        /// <summary>Restricts the editing of the document to the given kind, removable with the password.</summary>
        public void RestrictDocument(EditRestrictionType restrictionType, string password)
        {
            restriction = restrictionType;
            restrictionPassword = password ?? string.Empty;
            IsModified = true;
        }

        /// <summary>Removes the restriction when the password is the one it was set with.</summary>
        public bool RemoveRestriction(string password)
        {
            if (!HasRestriction || (password ?? string.Empty) != restrictionPassword)
                return false;

            restriction = EditRestrictionType.None;
            restrictionPassword = null;
            IsModified = true;
            return true;
        }

        public bool CanUndo() => false;

        public void Undo()
        {
        }

        public bool CanRedoRepeat() => false;

        public void RedoRepeat()
        {
        }

        /// <summary>The document may close while no save runs.</summary>
        public bool CanClose() => !IsSaving;

        public void LogCanCloseDisabledReason()
        {
            Log.WriteRelease(nameof(WordDocumentViewModel), "Close refused: the document is being saved");
        }

        /// <summary>No local auto-save synchronizer runs (LocalAutoSaveFileSyncronizer stays out: it needs the engine's auto-save manager).</summary>
        public Task StopLocalAutoSaveSynchronizer() => Task.CompletedTask;

        public override void LoadDocumentProperties(BindingList<FileMenuInfoPropertyViewModel> properties)
        {
            FileInfo file = string.IsNullOrEmpty(LocalFilePath) ? null : new FileInfo(LocalFilePath);
            bool saved = file?.Exists == true;
            properties.Add(new FileMenuInfoPropertyViewModel
            {
                PropertyName = LocalizersRegistry.Localize("miFileMenuInfoSize"),
                PropertyValue = saved ? file.Length.ToKBytesString(1) : LocalizersRegistry.Localize("miFileMenuInfoNotSavedYet"),
            });
            properties.Add(new FileMenuInfoPropertyViewModel
            {
                PropertyName = LocalizersRegistry.Localize("miFileMenuInfoLastModified"),
                PropertyValue = saved ? file.LastWriteTime.ToString("g") : "...",
            });
            properties.Add(new FileMenuInfoPropertyViewModel
            {
                PropertyName = LocalizersRegistry.Localize("miFileMenuInfoCreated"),
                PropertyValue = saved ? file.CreationTime.ToString("g") : "...",
            });
        }

        protected override Task New(string tempFolder)
        {
            documentLoaded = true;
            return Task.CompletedTask;
        }

        protected override Task<string> OpenAsync(string filepath, string tempDir)
        {
            documentLoaded = true;
            return Task.FromResult(Path.GetExtension(filepath).ToLowerInvariant());
        }

        protected override Task<string> OpenTemplateAsync(string filePath, string tempDir) => OpenAsync(filePath, tempDir);

        protected override Task RecoverAsync(string filepath, string tempDir) => OpenAsync(filepath, tempDir);

        protected override Task<string> SaveAsAsync(string filepath, string fileType, string selectedSaveExtension = "")
        {
            CopyDocumentTo(filepath);
            return Task.FromResult(fileType);
        }

        protected override Task SaveCopyCoreAsync(string fileName, string fileType)
        {
            CopyDocumentTo(fileName);
            return Task.CompletedTask;
        }

        protected override void Close()
        {
            documentLoaded = false;
            restriction = EditRestrictionType.None;
            restrictionPassword = null;
        }

        private void CopyDocumentTo(string filepath)
        {
            if (string.IsNullOrEmpty(LocalFilePath) || !System.IO.File.Exists(LocalFilePath))
                throw new NotSupportedException("A new document is written by the document engine's document, which no part holds.");

            if (!string.Equals(Path.GetFullPath(LocalFilePath), Path.GetFullPath(filepath), StringComparison.OrdinalIgnoreCase))
            {
                System.IO.File.Copy(LocalFilePath, filepath, true);
            }
        }
    }
}
