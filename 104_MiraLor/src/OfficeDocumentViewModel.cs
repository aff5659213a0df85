using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using CommonServiceLocator;
using QuareFen.IO;
using QuareFen.Localization.Resources;
using QuareFen.BrivoVia;
using MiraLor.EventArguments;
using QuareFen.Telemetry;
using OfficeSuite.Translation;
using QuareFen.Windows.ApplicationRestart;
using QuareFen.Windows.CommandLine;
using QuareFen.Wpf;
using QuareFen.Wpf.Utils;
using MiraLor.AppMode;
using MiraLor.ApplicationRestart.Exceptions;
using MiraLor.Cloud;
using MiraLor.Cloud.DataStorage;
using MiraLor.Controls;
using MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;
using MiraLor.Controls.FileMenuWindow.Info;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.Exceptions;
using MiraLor.FileSavers.Exeptions;
using MiraLor.FileSystemInteractions;
using MiraLor.FileSystemInteractions.Extensions;
using MiraLor.FileSystemInteractions.NewFileNameFormatters;
using MiraLor.FileSystemInteractions.XmlSerialization;
using MiraLor.Logging;
using MiraLor.BrivoVia;
using MiraLor.OfficeSuiteUrl;
using MiraLor.PubSubEvents;
using MiraLor.SessionManagement;
using MiraLor.Settings;
using MiraLor.TagManager.Providers.ProofingOptions;
using MiraLor.TagManager.Providers.Translation;
using MiraLor.Utils;
using MiraLor.ViewModels;
using MiraLor.ViewModels.Collaboration;
using MiraLor.ViewModels.Translation;
using Newtonsoft.Json;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Conversions;
using OfficeSuite.BrivoVia.Data;
using FileId = OfficeSuite.BrivoVia.Data.FileId;
using OfficeSuite.BrivoVia.Exceptions;
using ServerCodeErrorException = MiraLor.BrivoVia.Errors.ServerCodeErrorException;
using OfficeSuite.BrivoVia.Extensions;
using OfficeSuite.BrivoVia.FileTransfer;
using OfficeSuite.Settings;
using Prism.Commands;
using Prism.Events;
using Synchronizer.FileSystem.FilesHashing;
using Application = System.Windows.Application;

namespace MiraLor
{
    /// <summary>
    /// Common part of document creator for Office
    /// </summary>
    public abstract class OfficeDocumentViewModel : ViewModelBase, ICollaborationDocumentViewModel, OfficeSuite.Translation.ViewModels.ITranslatableDocument, QuareFen.Wpf.IDocumentViewModel, IDisposable, IAuthorsFeed, IDocumentPropertiesFeed
    {
        /// <summary>
        /// Assigned to InitialPendingOperations when an existing collaboration session is
        /// reconnected; any value of one or more makes CompleteDownload report that operations are
        /// pending.
        /// </summary>
        private const int atLeastOnePendingOperation = 1;

        /// <summary>
        /// Computed once when the type is first used: 512 pixels scaled by the DPI factor in each
        /// dimension, so a factor of 1.5 gives 768 by 768.
        /// </summary>
        private static readonly System.Drawing.Size MaxThumbnailSize = new System.Drawing.Size((int)(512 * UIHelper.GetCurrentDPIScaleFactor()), (int)(512 * UIHelper.GetCurrentDPIScaleFactor()));

        /// <summary>
        /// Never null after construction, because the constructor substitutes a
        /// NoCollaborationManager when the dependency is missing.
        /// </summary>
        protected readonly MiraLor.ViewModels.Collaboration.ICollaborationManager collaborationManager;

        protected readonly ITranslationConfigProvider translationConfigProvider;
        protected readonly ISharedSettingsRepository sharedSettingsRepository;
        /// <summary>
        /// Backing field for the lazily created TranslationSettings property; it stays null until
        /// that property is first read.
        /// </summary>
        protected TranslationSettings translationSettings;

        protected readonly ITelreZoIntegration telreZoIntegration;
        protected readonly ITelreZoLocations telreZoLocations;
        private readonly IApplicationSettingsRepository applicationSettingsRepository;
        private readonly IApplicationRestartRegister _applicationRestartRegister;
        private readonly IDialogsService dialogService;
        private readonly ProcessStarter processStarter;

        #region private fields

        // The current file of the document
        private FileEntry currentFile;

        // The local access path of the current file.
        private string localFilePath;

        // Document is modified in the current session 
        private bool modified;

        private readonly FileSystemIO.IFileSystem fileSystem;

        private readonly Logger logger;

        private readonly IOfficeSuiteUrlBuilder urlBuilder;
        private readonly IWebUrlBuilder webUrlBuilder;
        private readonly IRecoveryFilesManager recoveryFilesManager;
        private readonly ICloudDataManager cloudDataManager;

        // Does the document have a protection (password, IRM, ...)
        private bool _hasProtection;
        private readonly IHttpFileTransfer httpFileTransfer;

        // Watch file for errors.
        private WerFile werFile = new WerFile();

        /// <summary>
        /// Used only by UpdateTelreZoFileContent to hash the new file content on a worker thread.
        /// </summary>
        private readonly ChecksumCalculator checksumCalculator;

        // Do not set the flag to true unless you know what you are doing
        private bool _recovering;

        // Last document saving finished without an error
        private bool lastSaveSuccessful = true;
        private AuthorsViewModel _authors;
        private readonly IProofingOptionsConfigProvider proofingOptionsConfigProvider;
        private readonly IFileDownloader fileDownloader;
        protected readonly IBrivoViaService brivoViaService;
        private readonly ISessionEndManager sessionEndManager;
        protected readonly ITranslator translator;
        protected readonly IFunctionalitySupport functionalitySupport;
        private readonly ITelemetry telemetry;

        /// <summary>
        /// Set once by Dispose; ThrowIfDisposed checks it at the start of the open, recover and
        /// save entry points.
        /// </summary>
        private bool _disposed;
        private bool _isOpenSharedLink;
        private bool isReadOnly;
        private bool isOpenedAsNew;
        private bool isCreatedInThisSession;
        /// <summary>
        /// Handle opened ReadWrite with FileShare.Read, so other processes can read the file but
        /// not write it; null when no lock is held. HandleSaveAsLock swaps in the handle of a newly
        /// saved target, and ReleaseFileLock closes it.
        /// </summary>
        private FileStream lockStream;
        /// <summary>
        /// Assigned directly in the constructor, so Collaboration_PropertyChanged is attached only
        /// once the Collaboration setter later replaces this value.
        /// </summary>
        private ICollaborationViewModel _collaboration;
        private bool syncing;
        private bool isSaving;
        private DocumentTranslationViewModel translationViewModel;
        private IDisposable authorSettingsDisposable;
        /// <summary>
        /// Created on first use by OpenFileEntryCore or TryGetRecentDocumentPosition;
        /// SaveCurrentDocumentPosition does nothing while it is null.
        /// </summary>
        private RecentDocumentPositionsService recentDocPositions;
        /// <summary>
        /// True until content is loaded; every failed open, recover or new-file path sets it back
        /// to true through IsEmpty.
        /// </summary>
        private bool empty = true;
        #endregion
        private readonly IWaitCursor waitCursor;

        /// <summary>
        /// Copies the services out of the dependency bundle before anything uses them, then
        /// subscribes to user, mode and author-settings changes; Dispose removes each of these
        /// subscriptions.
        /// </summary>
        public OfficeDocumentViewModel(DocumentViewModelDependencies dependencies)
        {
            waitCursor = dependencies.WaitCursor;
            sharedSettingsRepository = dependencies.SharedSettingsRepository;
            applicationSettingsRepository = dependencies.ApplicationSettingsRepository;
            // The authors view model gets this instance as its document and reloads itself when
            // the author settings or the login state change.
            _authors = new AuthorsViewModel(this, sharedSettingsRepository, dependencies.BrivoViaService);
            Messenger = dependencies.Messenger;
            urlBuilder = dependencies.UrlBuilder;
            recoveryFilesManager = dependencies.RecoveryFilesManager;
            cloudDataManager = dependencies.CloudDataManager;
            ApplicationMode = dependencies.ApplicationMode;
            _applicationRestartRegister = dependencies.ApplicationRestartRegister;
            RedoRepeatManager = new ResourceManagement.RedoRepeatStateManager();
            telreZoIntegration = dependencies.TelreZoIntegration;
            telreZoLocations = dependencies.TelreZoLocations;
            brivoViaService = dependencies.BrivoViaService;
            webUrlBuilder = dependencies.WebUrlBuilder;
            // The fallback manager keeps collaborationManager non-null, so the next line and every
            // later collaboration call can run without null checks.
            collaborationManager = dependencies.CollaborationManager ?? new NoCollaborationManager(null);
            _collaboration = collaborationManager.CreateNoCollaborationViewModel();
            TraceItems = new ObservableCollection<string>();
            OpenInFileExplorerCommand = new DelegateCommand(OpenInFileExplorer);
            OpenInBrowserFolderCommand = new DelegateCommand(OpenInBrowserFolder);
            TrackLocationUsageCommand = new DelegateCommand(TrackLocationUsage);
            dialogService = dependencies.DialogService;
            processStarter = new ProcessStarter();
            fileSystem = dependencies.FileSystem;
            logger = new Logger();
            translationConfigProvider = dependencies.TranslationConfigProvider;
            httpFileTransfer = dependencies.HttpFileTransfer;
            UserProvider = brivoViaService;
            proofingOptionsConfigProvider = dependencies.ProofingOptionsConfigProvider;
            fileDownloader = dependencies.FileDownloader;
            sessionEndManager = dependencies.SessionEndManager;
            translator = dependencies.Translator;
            functionalitySupport = dependencies.FunctionalitySupport;
            telemetry = dependencies.Telemetry;

            brivoViaService.UserInfoChanged += BrivoViaService_UserInfoChanged;
            ApplicationMode.ModeChanged += ApplicationMode_ModeChanged;
            // Notifications are delivered on the SynchronizationContext current at construction,
            // so the handler runs on the constructing thread's context; the returned handle is
            // disposed in Dispose.
            authorSettingsDisposable = sharedSettingsRepository.SubscribeForNotifications<IAuthorSettings>(AuthorSettings_PropertiesChanged, SynchronizationContext.Current);

            IsReadOnly = false;
            // Must come after translationConfigProvider and functionalitySupport are assigned,
            // because TranslationAvailable reads both.
            InitializeTranslation();
            checksumCalculator = new ChecksumCalculator();
        }

        #region IDocumentViewModel

        /// <summary>
        /// Raised by OpenFileEntryCore after every successful open; recovered and template
        /// documents raise it only when RaiseDocumentOpenedForRecoveredOrTemplateDocuments is true.
        /// </summary>
        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;

        #endregion IDocumentViewModel

        #region Public Properties

        /// <summary>
        /// Subclasses return true to also get DocumentOpened after a recovery or a template open.
        /// </summary>
        protected virtual bool RaiseDocumentOpenedForRecoveredOrTemplateDocuments => false;

        public bool HasCurrentFile => CurrentFile != null;

        public Logger Logger => logger;


        public ResourceManagement.RedoRepeatStateManager RedoRepeatManager { get; private set; }



        public AuthorsViewModel Authors => _authors;


        /// <summary>
        /// The setter stores the entry, registers restart arguments for keys other than NewFileKey,
        /// and notifies every property that depends on the current file.
        /// </summary>
        public FileEntry CurrentFile
        {
            get
            {
                return currentFile;
            }
            private set
            {
                currentFile = value;
                // A key type that GetArgumentsForRecover does not handle throws ArgumentException,
                // and the empty catch keeps that from stopping the assignment or the
                // notifications. New documents register their restart arguments later, in the
                // IsModified setter.
                try
                {
                    if (value.FileKey is not NewFileKey)
                        ErrorReporting.RegisterApplicationRestart(GetArgumentsForRecover(value));
                }
                catch { }
                NotifyPropertyChanged("CurrentFile");
                NotifyPropertyChanged("Title");
                NotifyPropertyChanged("IsNew");
                NotifyPropertyChanged("HasCurrentFile");
                NotifySaveStateChanged();
                NotifyPropertyChanged("RestartCommandLine");
                NotifyPropertyChanged("IsDriveFile");
            }
        }

        /// <summary>
        /// The command line that would reopen the current file after a restart, or an empty string
        /// when there is no file or its key type has no argument builder.
        /// </summary>
        public string RestartCommandLine
        {
            get
            {
                FileEntry current = CurrentFile;
                if (current == null)
                    return string.Empty;
                try
                {
                    return GetArgumentsForRecover(current);
                }
                catch
                {
                    return string.Empty;
                }
            }
        }

        public FileKey CurrentFileKey
        {
            get
            {
                if (CurrentFile == null)
                    return null;
                return CurrentFile.FileKey;
            }
        }

        /// <summary>
        /// Set only by OpenTemplateFile; the other template and temporary-file opens leave any
        /// earlier value in place.
        /// </summary>
        public string OriginalTemplateFileName { get; private set; } = null;


        public virtual string Title
        {
            get
            {
                if (CurrentFile == null)
                    return string.Empty;
                return CurrentFile.FileName;
            }
        }

        /// <summary>
        /// Requires CurrentFile to be set. It is the per-key working directory that OpenAsync,
        /// RecoverAsync and OpenTemplateAsync receive, and the folder zipped into the recovery
        /// package.
        /// </summary>
        public string TempDir
        {
            get
            {
                return recoveryFilesManager.GetTempDirectory(CurrentFile.FileKey);
            }
        }


        /// <summary>
        /// When a subclass returns false, opening acquires no lock, ShouldSaveAs skips the lock
        /// probe and HandleSaveAsLock writes straight to the target.
        /// </summary>
        public virtual bool IsLockSupported
        {
            get { return true; }
        }

        public virtual bool SupportsExportToHtml
        {
            get { return false; }
        }

        public virtual bool CanChangeDocumentTheme
        {
            get { return true; }
        }

        /// <summary>
        /// After the value changes, SetProperty runs UpdateCollaborationFromDocumentModel, which
        /// can replace an active collaboration with a disabled one for a protected file.
        /// </summary>
        public bool HasProtection
        {
            get
            {
                return _hasProtection;
            }
            set
            {
                SetProperty(ref _hasProtection, value, UpdateCollaborationFromDocumentModel);
            }
        }

        /// <summary>
        /// With autosave enabled the flag can only be cleared: any assignment while modified forces
        /// false, and assignments while unmodified do nothing. Without autosave it changes only
        /// when the value differs. For example, autosave on, modified true, assigning true leaves
        /// it false.
        /// </summary>
        public bool IsModified
        {
            get { return modified; }
            set
            {
                // Under autosave the collaboration keeps the document saved, so a pending modified
                // flag is dropped and the save state is re-announced.
                if (Collaboration.IsAutoSaveEnabled && modified)
                {
                    modified = false;
                    NotifyPropertyChanged("IsModified");
                    NotifyPropertyChanged(nameof(Title));
                    NotifySaveStateChanged();
                    return;
                }

                if (!Collaboration.IsAutoSaveEnabled && modified != value)
                {
                    modified = value;

                    if (modified && HasCurrentFile)
                    {
                        // The recovery entry becomes Locked when collaboration is supported and
                        // Modified otherwise, so a later restart knows there are unsaved changes.
                        recoveryFilesManager.ChangeState(CurrentFile.FileKey, ModifiedFileState());

                        // The CurrentFile setter skips NewFileKey documents, so new documents
                        // register their restart arguments here, at their first modification.
                        if (IsNew)
                            ErrorReporting.RegisterApplicationRestart(GetArgumentsForRecover(CurrentFile));
                    }

                    NotifyPropertyChanged("IsModified");
                    NotifyPropertyChanged("Title");
                    NotifySaveStateChanged();
                }
            }
        }

        /// <summary>
        /// Decides whether Save must turn into Save As, checking in order: new or opened-as-new
        /// documents, then shared links, then the local file's presence, read-only flag and lock.
        /// </summary>
        public virtual bool ShouldSaveAs()
        {
            if (IsNew || IsOpenedAsNew)
                return true;

            // The else binds to the login check: a logged-in owner of the link or a link with
            // "write" access saves in place, and a user who is not logged in always goes through
            // Save As.
            if (CurrentFileKey is SharedLinkKey sharedLinkKey)
                if (brivoViaService.User.IsLogged)
                    return !(brivoViaService.User.IsSame(sharedLinkKey.FileId.Account) ||
                             string.Equals(sharedLinkKey.Access, "write"));
                else
                    return true;

            // Without a local path or an existing file, the save proceeds in place.
            if (string.IsNullOrEmpty(LocalFilePath))
                return false;

            var fileInfo = new FileInfo(LocalFilePath);

            if (!fileInfo.Exists)
                return false;

            // A read-only file shows a message box with the path and forces Save As.
            if (fileInfo.IsReadOnly)
            {
                GaldeTix.Show(string.Format(SharedStrings.FileUsedByAnotherProcessSaveErrorMessage, LocalFilePath), EldaNix.ApplicationName);
                return true;
            }

            // A held lockStream means this instance itself locks the file; probing would only find
            // its own handle.
            if (lockStream != null)
                return false;

            if (!IsLockSupported)
                return false;

            // With no lock of its own, the result depends on whether FilesHelper reports the file
            // as locked by someone else.
            return FilesHelper.IsLocked(LocalFilePath, true);
        }

        /// <summary>
        /// Always false under autosave. Otherwise true if the document is modified, is new with
        /// content, or the last save failed; a new empty unmodified document needs no save.
        /// </summary>
        public bool NeedsSave
        {
            get
            {
                if (!Collaboration.IsAutoSaveEnabled)
                {
                    return IsModified || (!IsEmpty && IsNew) || !LastSaveSuccessful;
                }

                return false;
            }
        }

        /// <summary>
        /// Delegates to CanExecuteSave, which subclasses may override.
        /// </summary>
        public bool CanSave
        {
            get { return CanExecuteSave(); }
        }

        /// <summary>
        /// The type returned by the subclass open or save hook. SetRealFileType also stores it in
        /// the recovery manager, and recovery reads it back or falls back to the file extension.
        /// </summary>
        public string RealContentType { get; private set; }

        public virtual string DefaultContentType
        {
            get { return RealContentType; }
        }

        public bool Syncing
        {
            get
            {
                return syncing;
            }

            private set
            {
                SetProperty(ref syncing, value);
            }
        }

        /// <summary>
        /// True for cloud keys, for local keys mapped to a cloud file, and for shared links whose
        /// collaboration supports the current file.
        /// </summary>
        public bool SavedToTelreZo => IsDriveFile || (IsOpenSharedLink && Collaboration?.IsCollaborationSupportedOnCurrentFile == true) || (CurrentFile?.FileKey is LocalFileKey { MappedFile: not null });
        /// <summary>
        /// True only for a local key with no cloud mapping.
        /// </summary>
        public bool SavedToThisPC => CurrentFile?.FileKey is LocalFileKey { MappedFile: null };
        public string LocalFilePath => localFilePath;

        /// <summary>
        /// Creates and registers a new-file key with the recovery manager, named by the given
        /// formatter, then builds an empty document under it.
        /// </summary>
        public async Task OpenNewFile(IFileNameFormatter formatter)
        {
            NewFileKey key = recoveryFilesManager.CreateAndAddNewFileKey(formatter);
            await OpenNewFile(key);
        }

        /// <summary>
        /// Same as the overload above, but names the key from NewFileFormat.
        /// </summary>
        public async Task OpenNewFile()
        {
            NewFileKey key = recoveryFilesManager.CreateAndAddNewFileKey(NewFileFormat);
            await OpenNewFile(key);
        }

        /// <summary>
        /// Saves the document to filePath under a MultiSessionLocalFileKey. The write goes through
        /// the lock handling in SaveAsCore, and a failure calls SaveFailed before rethrowing.
        /// </summary>
        public async Task SaveMultisessionLocalFile(string filePath, string fileType)
        {
            // The write function is only built here; SaveAsCore calls it later with the path it
            // chooses.
            var contentTypeFileFn = PrepareSaveAs(fileType, string.Empty);
            using var cursorScope = waitCursor.Begin();
            try
            {
                BeginSave();
                // The file name shown for the new entry is the last segment of filePath.
                var newFileEntry = new FileEntry(new MultiSessionLocalFileKey(filePath), Path.GetFileName(filePath), filePath);
                await SaveAsCore(newFileEntry, filePath, fileType, string.Empty, contentTypeFileFn);
                LastSaveSuccessful = true;
                IsOpenedAsNew = false;
                OnSaveSucceeded();
            }
            catch
            {
                SaveFailed();
                throw;
            }
            finally
            {
                EndSave();
            }
        }

        public virtual bool EnsureEditDocumentInfoPermissions => true;
        public virtual bool CanEditDocumentInfo => true;

        public virtual string CurrentAuthor { get; set; }
        public virtual List<string> DocumentAuthors { get; set; }

        /// <summary>
        /// True only while the current key is a NewFileKey; saving to any other key makes it false.
        /// </summary>
        public bool IsNew
        {
            get { return CurrentFile != null && CurrentFile.FileKey is NewFileKey; }
        }

        /// <summary>
        /// The setter moves the PropertyChanged subscription from the old view model to the new
        /// one, so only the active collaboration can trigger NotifySaveStateChanged.
        /// </summary>
        public ICollaborationViewModel Collaboration
        {
            get
            {
                return _collaboration;
            }
            private set
            {
                if (_collaboration != value)
                {
                    if (_collaboration != null)
                        _collaboration.PropertyChanged -= Collaboration_PropertyChanged;

                    _collaboration = value;

                    if (_collaboration != null)
                        _collaboration.PropertyChanged += Collaboration_PropertyChanged;

                    NotifyPropertyChanged(nameof(Collaboration));
                    NotifyPropertyChanged(nameof(SavedToTelreZo));
                }
            }
        }

        public ObservableCollection<string> TraceItems { get; }

        /// <summary>
        /// True for cloud keys and for local keys with a cloud mapping; shared-link keys are not
        /// counted here.
        /// </summary>
        public bool IsDriveFile => CurrentFile?.FileKey is CloudFileKey || CurrentFile?.FileKey is LocalFileKey { MappedFile: not null };

        public ICommand OpenInFileExplorerCommand { get; }
        public ICommand OpenInBrowserFolderCommand { get; }
        public ICommand TrackLocationUsageCommand { get; }

        /// <summary>
        /// Releases the lock first and stops collaboration, then saves the reading position while
        /// CurrentFileKey is still set, lets the subclass close, and finally updates the recovery
        /// entry in OnClose.
        /// </summary>
        public async Task CloseAsync()
        {
            ReleaseFileLock();
            await (Collaboration?.Stop(this) ?? Task.CompletedTask);
            SaveCurrentDocumentPosition();
            await CloseAsyncCore();
            OnClose();
        }

        /// <summary>
        /// Runs only when recent positions are enabled; a failing subclass position getter or store
        /// is logged and not rethrown.
        /// </summary>
        private void SaveCurrentDocumentPosition()
        {
            if (RecentDocumentPositionsEnabled) 
            {
                try 
                {
                    var position = GetCurrentDocumentPosition();
                    recentDocPositions?.SaveDocumentPosition(CurrentFileKey, position);
                }
                catch (Exception ex)
                {
                    logger.LogError($"Could not save document position: {ex}");
                }
            }
        }

        public bool IsSaving
        {
            get
            {
                return isSaving;
            }

            private set
            {
                SetProperty(ref isSaving, value);
            }
        }

        /// <summary>
        /// The setter notifies Title and the save state only on a real change; a false value keeps
        /// NeedsSave true until a later save succeeds.
        /// </summary>
        public bool LastSaveSuccessful
        {
            get
            {
                return lastSaveSuccessful;
            }

            private set
            {
                if (lastSaveSuccessful != value)
                {
                    lastSaveSuccessful = value;
                    NotifyPropertyChanged(nameof(LastSaveSuccessful));
                    NotifyPropertyChanged(nameof(Title));
                    NotifySaveStateChanged();
                }
            }
        }

        public IUserProvider UserProvider { get; }

        /// <summary>
        /// The setter moves the success handler between view models, so only the current one
        /// refreshes the translation properties.
        /// </summary>
        public DocumentTranslationViewModel TranslationViewModel
        {
            get
            {
                return translationViewModel;
            }
            private set
            {
                if (translationViewModel != null)
                    translationViewModel.OnTranslationSuccess -= TranslationViewModel_OnTranslationSuccess;

                SetProperty(ref translationViewModel, value);

                if (translationViewModel != null)
                    translationViewModel.OnTranslationSuccess += TranslationViewModel_OnTranslationSuccess;

                NotifyPropertyChanged(nameof(TranslationEnabled));
            }
        }

        /// <summary>
        /// Needs both the configuration switch and the functionality support; InitializeTranslation
        /// reads it to decide whether to create a view model.
        /// </summary>
        public virtual bool TranslationAvailable => translationConfigProvider.GetIsTranslationEnabled() && functionalitySupport.SupportsTranslate;

        public bool TranslationEnabled => translationViewModel != null;

        public string TranslationDebugString => GetTranslationDebugString();

        public bool AIAssistantAvailable => functionalitySupport.SupportsAIParaphraser;

        public string HunspellDictionariesUrl => proofingOptionsConfigProvider?.GetProofingOptionsConfig()?.HunspellDictionariesUrl;

        public IApplicationModeViewModel ApplicationMode { get; }

        internal bool IsReadOnly
        {
            get { return isReadOnly; }
            set { SetProperty(ref isReadOnly, value); }
        }

        /// <summary>
        /// True after a new or template document is created; cleared by every successful open or
        /// save.
        /// </summary>
        internal bool IsOpenedAsNew
        {
            get { return isOpenedAsNew; }
            set { SetProperty(ref isOpenedAsNew, value); }
        }

        internal bool IsCreatedInThisSession
        {
            get { return isCreatedInThisSession; }
            private set { SetProperty(ref isCreatedInThisSession, value); }
        }

        /// <summary>
        /// The setter notifies Title as well, since the title can depend on whether a document is
        /// loaded.
        /// </summary>
        internal bool IsEmpty
        {
            get
            {
                return empty;
            }
            private set
            {
                if (empty != value)
                {
                    empty = value;
                    NotifyPropertyChanged(nameof(IsEmpty));
                    NotifyPropertyChanged(nameof(Title));
                }
            }
        }

        /// <summary>
        /// Created on first read, resolving the language-settings factory through the service
        /// locator; subclasses can supply their own.
        /// </summary>
        protected virtual TranslationSettings TranslationSettings =>
            translationSettings ??= new TranslationSettings(sharedSettingsRepository, global::CommonServiceLocator.ServiceLocator.Current.GetInstance<Func<Localization.LanguageSettings>>());

        /// <summary>
        /// Format passed to CreateAndAddNewFileKey when no formatter is given.
        /// </summary>
        protected virtual string NewFileFormat => "New Office Document {0}";

        protected IEventAggregator Messenger { get; private set; }

        /// <summary>
        /// Makes NeedsSave true and refreshes the title and save commands without touching
        /// IsModified.
        /// </summary>
        public void MarkDocumentNotSaved()
        {
            LastSaveSuccessful = false;
        }

        public virtual Task ReloadFile(string filepath)
        {
            throw new NotImplementedException();
        }

        public virtual Task<int> GetWordsCount()
        {
            throw new NotImplementedException();
        }

        #endregion Public Properties

        /// <summary>
        /// Writes a copy without changing CurrentFile or the save state; RealContentType wins over
        /// DefaultContentType when set.
        /// </summary>
        public async Task SaveCopy(string fileName)
        {
            await SaveCopyAsync(fileName, RealContentType ?? DefaultContentType);
        }

        /// <summary>
        /// The translation path always asks for validation; the base implementation below ignores
        /// validateFile.
        /// </summary>
        Task<FileInfo> OfficeSuite.Translation.ViewModels.ITranslatableDocument.SaveCopyForTranslation(Func<FileInfo> createTempFileFn) => SaveCopyForExternalService(createTempFileFn, true);

        /// <summary>
        /// The caller's factory chooses the temporary file, the copy is written over it, and the
        /// same FileInfo is returned.
        /// </summary>
        public virtual async Task<FileInfo> SaveCopyForExternalService(Func<FileInfo> createTempFileFn, bool validateFile)
        {
            FileInfo tempFile = createTempFileFn();
            await SaveCopy(tempFile.FullName);
            return tempFile;
        }

        // To be overwritten in class that supports translation.
        public virtual string GetTranslatedFileName(SupportedLanguage sourceLanguage, SupportedLanguage destinationLanguage)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Saves to the current path through the lock handling, then, when the local key is mapped
        /// to a cloud file, uploads it and sets Syncing for the duration. reloadCollaboration
        /// chooses between restarting collaboration on the uploaded revision and only awaiting the
        /// upload.
        /// </summary>
        public virtual async Task SaveInSameLocalFile(IFileSyncer fileSyncer, bool reloadCollaboration, CancellationToken cancellationToken, IProgress<string> statusProgress = null)
        {
            var fileTypeFn = PrepareSaveAs(RealContentType, string.Empty);
            using var cursorScope = waitCursor.Begin();
            try
            {
                BeginSave();

                statusProgress?.Report(SharedStrings.SavingFilePleaseWait);

                // The current entry is passed as the new entry, so SaveAsCore finds the key
                // unchanged and does not rekey the recovery entry.
                await SaveAsCore(CurrentFile, CurrentFile.FilePath, RealContentType, string.Empty, fileTypeFn);

                if (CurrentFile.FileKey is LocalFileKey localFile && localFile.MappedFile is not null)
                {
                    Syncing = true;

                    string tempFilePath = null;

                    try
                    {
                        // The temporary copy is deleted in finally, whatever the outcome.
                        tempFilePath = fileSystem.GetTempFileName();
                        fileSystem.CopyFile(localFile.FilePath, tempFilePath, true);

                        statusProgress?.Report(SharedStrings.CloudFileUploading);

                        var mappedFileId = localFile.MappedFile.ToFileId();
                        // The upload starts here but is not awaited yet, so
                        // ReloadAndEnableCollaboration can overlap it with the reload.
                        var uploadTask = fileSyncer.Sync(brivoViaService.User.Account, brivoViaService.User.Token,
                            mappedFileId, CurrentFile.FilePath, CurrentFile.Session, cancellationToken);

                        if (reloadCollaboration)
                            await ReloadAndEnableCollaboration(localFile.FilePath, uploadTask);
                        else
                            await uploadTask;

                        LastSaveSuccessful = true;
                        IsOpenedAsNew = false;
                        RaisePropertyChanged(nameof(SavedToTelreZo));
                        RaisePropertyChanged(nameof(SavedToThisPC));
                    }
                    catch (Exception e)
                    {
                        // A failed upload is logged and marks the save unsuccessful; the outer
                        // catch then calls SaveFailed and EndSave still runs.
                        QuareFen.Logging.Log.WriteRelease(nameof(OfficeDocumentViewModel), $"Failed to sync: {CurrentFile.FilePath} {e}");
                        LastSaveSuccessful = false;
                        throw;
                    }
                    finally
                    {
                        fileSystem.DeleteFileSafely(tempFilePath);
                        Syncing = false;
                    }
                }
                else
                {
                    // An unmapped local file is fully saved once SaveAsCore returns.
                    LastSaveSuccessful = true;
                }

                OnSaveSucceeded();
            }
            catch
            {
                SaveFailed();
                throw;
            }
            finally
            {
                EndSave();
            }
        }

        /// <summary>
        /// Writes directly into the cached download path of the current cloud file, bypassing the
        /// lock handling, then uploads to the same cloud id with the current session and marks the
        /// recovery entry Recovered.
        /// </summary>
        public virtual async Task<FileResult> SaveInSameDriveFile(IFileSyncer fileSyncer, string saveAsType, string saveExtension, CancellationToken cancellationToken)
        {
            ThrowIfDisposed();

            var contentTypeFileFn = PrepareSaveAs(saveAsType, saveExtension);
            using var cursorScope = waitCursor.Begin();
            try
            {
                BeginSave();

                var filePath = cloudDataManager.GetDownloadedFilePath(CurrentFile.FileKey);
                // The content type the write returns is discarded, so RealContentType keeps its
                // earlier value.
                await contentTypeFileFn(filePath);

                Syncing = true;

                var id = CurrentFile.FileKey.GetId().ToFileId();
                var result = await fileSyncer.Sync(
                    brivoViaService.User.Account,
                    brivoViaService.User.Token,
                    id,
                    filePath,
                    CurrentFile.Session, 
                    cancellationToken);

                recoveryFilesManager.ChangeState(CurrentFile.FileKey, FileState.Recovered);
                
                LastSaveSuccessful = true;
                IsOpenedAsNew = false;
                IsOpenSharedLink = false;

                OnSaveSucceeded();
                return result;
            }
            catch
            {
                SaveFailed();
                // Unlike the local paths, a failure here also marks the last save unsuccessful.
                LastSaveSuccessful = false;
                throw;
            }
            finally
            {
                Syncing = false;
                EndSave();
            }
        }

        /// <summary>
        /// Subclasses return false with a message id for file types that cannot be collaborated on;
        /// SetCollaboration and ReloadAndEnableCollaboration then install a disabled view model.
        /// </summary>
        public virtual bool SupportsCollaborationForFileType(out string errorMessageId)
        {
            errorMessageId = null;
            return true;
        }

        private async Task ReplaceCurrentFileWith(string filePath)
        {
            try
            {
                // The held lock stream is reused when it is on the current file. Otherwise a new
                // handle with the same share mode is opened, and closed after the copy.
                FileStream tempStream = lockStream;
                FileStream openedStream = null;

                // Streams are matched by path string, so the held lock is reused only when its
                // name equals CurrentFile.FilePath exactly.
                if (tempStream == null || tempStream.Name != CurrentFile.FilePath)
                    tempStream = openedStream = new FileStream(CurrentFile.FilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);

                // When the held lock is reused, openedStream is null and the using disposes
                // nothing, so the lock stays open.
                using (openedStream)
                    await ReplaceFileContent(tempStream, filePath);
            }
            catch (Exception ex)
            {
                QuareFen.Logging.Log.WriteRelease(nameof(OfficeDocumentViewModel), $"Failed to replace current file with exception: {ex}");
                throw;
            }
        }

        /// <summary>
        /// Hashes the new file on a worker thread while its content replaces the current file, then
        /// records an autosave session for the current path with that checksum.
        /// </summary>
        public async Task UpdateTelreZoFileContent(string newFilePath, string syncRoot)
        {
            var newChecksumTask = Task.Run(() =>
            {
                using var fs = File.OpenRead(newFilePath);
                return checksumCalculator.Compute(fs);
            });

            await ReplaceCurrentFileWith(newFilePath);
            var newChecksum = await newChecksumTask;
            telreZoIntegration.TryAddOrUpdateAutoSaveSession(syncRoot, CurrentFile.FilePath, newChecksum);
        }

        /// <summary>
        /// Replaces the active collaboration with a disabled view model whose reason is "not
        /// started".
        /// </summary>
        public async Task SetCollaborationNotStarted()
        {
            var disabledViewModel = collaborationManager.CreateCollaborationDisabledViewModel(new CollaborationNotStartedException());
            await SetCollaboration(disabledViewModel);
        }

        public async Task StopCollaboration()
        {
            await (Collaboration?.Stop(this) ?? Task.CompletedTask);
        }

        /// <summary>
        /// PDF and HTML exports write to the target without changing CurrentFile; any other type
        /// goes through SaveAsCore and then either uploads into the sync folder or drops
        /// collaboration.
        /// </summary>
        internal async Task SaveAsLocalFile(IFileSyncer fileSyncer, FileEntry saveFileEntry, string fileType, string selectedSaveExtension, bool shouldExportAsPdf, CancellationToken cancellationToken)
        {
            Func<string, Task<string>> saveFileFn = null;
            bool shouldExportAsHtml = ShouldExportAsHtml(fileType);
            // Exports need no write function, so PrepareSaveAs is called only for a real save.
            if (!shouldExportAsPdf && !shouldExportAsHtml)
            {
                saveFileFn = PrepareSaveAs(fileType, selectedSaveExtension);
            }

            using var cursorScope = waitCursor.Begin();
            try
            {
                BeginSave();
                
                // Remove original key if save as.
                if (!CurrentFile.FileKey.Equals(saveFileEntry.FileKey) && recoveryFilesManager.GetState(saveFileEntry.FileKey) != null)
                    recoveryFilesManager.Remove(saveFileEntry.FileKey);

                if (shouldExportAsPdf)
                {
                    await ExportToPdfInternal(saveFileEntry.FilePath, fileType);
                }
                else if (shouldExportAsHtml)
                {
                    await ExportToHtmlInternal(saveFileEntry.FilePath);
                }
                else
                {
                    await SaveAsCore(saveFileEntry, saveFileEntry.FilePath, fileType, selectedSaveExtension, saveFileFn);

                    IsReadOnly = false;

                    TraceItems.Clear();

                    // Asks the sync integration whether the new path lies inside a synced folder;
                    // on success the response carries the profile used by SyncFile.
                    var userProfile = await telreZoIntegration.IsFileInsideTelreZoSyncFolder(saveFileEntry.FilePath, cancellationToken);

                    if (brivoViaService.User.IsLogged && userProfile.IsSuccess && CurrentFile.FileKey is LocalFileKey localFile)
                    {
                        // SyncFile reports its own failures through a dialog instead of throwing,
                        // so the local save counts as successful here either way.
                        await SyncFile(fileSyncer, localFile, CurrentFile.Session, userProfile.Response, cancellationToken);

                        LastSaveSuccessful = true;
                        IsOpenedAsNew = false;
                    }
                    else
                    {
                        // Null installs a no-collaboration view model, since the new location is a
                        // plain local file.
                        await SetCollaboration(null);

                        LastSaveSuccessful = true;
                        IsOpenedAsNew = false;

                        RaiseDriveProperties();
                    }
                }

                OnSaveSucceeded();
            }
            catch
            {
                SaveFailed();
                throw;
            }
            finally
            {
                EndSave();
            }
        }

        /// <summary>
        /// Matches the extension without regard to case, so "report.HTML" qualifies when the
        /// subclass supports HTML export.
        /// </summary>
        internal bool ShouldExportAsHtml(string fileType)
        {
            return SupportsExportToHtml &&  fileType.EndsWith(".html", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// A new document can always be saved, even when it is empty and unmodified.
        /// </summary>
        protected internal virtual bool CanExecuteSave()
        {
            return (CurrentFile != null && NeedsSave) || IsNew;
        }

        /// <summary>
        /// Also allowed when the collaboration holds server changes that are not yet applied.
        /// </summary>
        internal bool CanExecuteSyncToTelreZo()
        {
            return (CurrentFile != null && NeedsSave) || Collaboration.PendingServerChanges;
        }

        internal bool CanExecuteSaveAs()
        {
            return CurrentFile != null || IsNew;
        }

        internal virtual string GetMessageForError(Exception err)
        {
            return err.Message;
        }

        /// <summary>
        /// Opens without a lock and without collaboration.
        /// </summary>
        internal Task OpenFile(FileEntry fileEntry, string localFilePath)
        {
            return OpenFileEntryCore(fileEntry, localFilePath, false, null);
        }

        /// <summary>
        /// Compares the local file's last write time, as a Unix timestamp, with the modification
        /// time the sync service reports, and throws when they differ so the file does not join
        /// collaboration on a mismatched version.
        /// </summary>
        internal void CheckSyncedFileModifyTimeMatch(string filePath, SyncedFileResponce syncedFile)
        {
            if (UnixTimeConverter.ToUnixTimestamp(fileSystem.GetFileLastWriteTimeUtc(filePath)) != syncedFile.Modified)
                throw new DifferentVersionFileCollaborationException(syncedFile.Account, syncedFile.Key);
        }

        /// <summary>
        /// A MultiSessionLocalFileKey marks a second instance on the same file, which neither locks
        /// it nor reconnects an existing session. For logged-in users with a synced local file, the
        /// modification times are checked and collaboration is prepared before the document is
        /// opened.
        /// </summary>
        internal async Task OpenAndLockFile(FileEntry fileEntry, string filePath, SyncedFileResponce localSyncedFile)
        {
            var isSecondInstanceForTheSameFile = fileEntry.FileKey is MultiSessionLocalFileKey;

            ICollaborationViewModel masterCollaborationViewModel = null;
            if (brivoViaService.User.IsLogged &&
                fileEntry.FileKey is LocalFileKey &&
                localSyncedFile is not null)
            {
                CheckSyncedFileModifyTimeMatch(filePath, localSyncedFile);
                var fileId = new FileId {
                    Account = localSyncedFile.Account,
                    Key = localSyncedFile.Key
                };

                masterCollaborationViewModel = await TryStartCollaborationForLocalCachedFile(fileId,
                    localSyncedFile.HeadRevision, tryToReconnectToFile: !isSecondInstanceForTheSameFile);
            }

            await OpenFileEntryCore(fileEntry, filePath, !isSecondInstanceForTheSameFile, masterCollaborationViewModel);
            // Shows the cloud path without its last element; for a path of three elements the
            // first two are added, and Math.Max keeps an empty path at Take(0).
            if (localSyncedFile is not null && localSyncedFile.CloudPath is not null)
                TraceItems.AddRange(localSyncedFile.CloudPath.Take(Math.Max(0, localSyncedFile.CloudPath.Count() - 1)));
            RaisePropertyChanged(nameof(SavedToThisPC));
        }

        internal async Task OpenFileReadOnly(FileEntry fileEntry, string localFilePath)
        {
            await OpenFileEntryCore(fileEntry, localFilePath, false, null);

            IsReadOnly = true;
        }

        /// <summary>
        /// After opening, a cloud key fetches file details to rebuild the trace items; a failure
        /// there only leaves them unchanged.
        /// </summary>
        internal async Task OpenDriveFileLatestVersion(FileEntry fileEntry, ICollaborationViewModel collab, string localFilePath)
        {
            await OpenFileEntryCore(fileEntry, localFilePath, false, collab);

            if (fileEntry.FileKey is CloudFileKey cloudKey)
            {
                try
                {
                    var details = await brivoViaService.Api.FileDetails(brivoViaService.User.Account, brivoViaService.User.Token, cloudKey.FileId.Account, cloudKey.FileId.FileKey, CancellationToken.None);
                    ReloadTraceItems(details);

                    RaisePropertyChanged(nameof(IsDriveFile));
                    RaisePropertyChanged(nameof(SavedToTelreZo));
                }
                catch
                {
                    // don't crash while loading details for trace items
                }
            }
        }

        internal async Task OpenDriveFileVersion(FileEntry fileEntry, string localFilePath)
        {
            await OpenFileEntryCore(fileEntry, localFilePath, false, null);

            IsReadOnly = true;
        }

        /// <summary>
        /// Registers the shared link with the recovery manager first, resets its cache entry to a
        /// newly generated local file, downloads it, possibly with collaboration, and opens it. Any
        /// failure removes the recovery entry and leaves the document empty.
        /// </summary>
        internal async Task OpenSharedLink(SharedLinkKey sharedLinkKey, string fileName, IOpenFileProgress openFileProgress, CancellationToken cancellationToken)
        {
            ThrowIfDisposed();

            recoveryFilesManager.OpenOrRecover(sharedLinkKey);

            try
            {
                cloudDataManager.Remove(sharedLinkKey);

                // The shared-link entry is stored with an empty file path in both the cache record
                // and the FileEntry.
                var filePath = string.Empty;
                var localFilePath = cloudDataManager.GenerateFileName(Path.GetExtension(fileName));
                cloudDataManager.Add(sharedLinkKey, localFilePath, fileName, filePath);

                IsOpenSharedLink = true;

                var fileId = new FileId()
                {
                    Account = sharedLinkKey.FileId.Account,
                    Key = sharedLinkKey.FileId.FileKey,
                };

                // Reconnecting to a running session is tried only for the first instance, that is,
                // when the key is not a MultiSessionSharedLinkKey.
                var collaborationViewModel = await DownloadFileAndStartCollaborationIfEnabled(fileId, localFilePath,
                    tryToReconnectToFile: sharedLinkKey is not MultiSessionSharedLinkKey, openFileProgress, cancellationToken);

                logger.LogInfo($"Opening sharedlink fileId: {sharedLinkKey.FileId} localFilePath: {localFilePath} with revision: {collaborationViewModel.RevisionId} and session: {collaborationViewModel.SessionId} and modelVersion: {collaborationViewModel.CollabModelVersion}");

                var fileEntry = new FileEntry(sharedLinkKey, fileName, filePath);
                await OpenFileEntryCore(fileEntry, localFilePath, false, collaborationViewModel);
            }
            catch
            {
                recoveryFilesManager.Remove(sharedLinkKey);
                IsEmpty = true;

                throw;
            }
        }

        internal async Task RecoverSharedLink(FileEntry fileEntry, string localFilePath)
        {
            await RecoverFileEntryCore(fileEntry, localFilePath);
            IsOpenSharedLink = true;
        }

        internal Task RecoverFileEntry(FileEntry fileEntry, string localFilePath)
        {
            return RecoverFileEntryCore(fileEntry, localFilePath);
        }

        /// <summary>
        /// Before recovering, a stale cloud mapping is cleared both in the recovery manager and on
        /// the key object, so the document reopens as a plain local file.
        /// </summary>
        internal async Task RecoverLocalFile(string filePath, CancellationToken cancellationToken)
        {
            var key = recoveryFilesManager.GetLocalKeyByPath(filePath);

            if (await ShouldResetDriveMapping(key, cancellationToken))
            {
                recoveryFilesManager.SetMappedFile(key, null);
                key.MappedFile = null;
            }

            var fileEntry = new FileEntry(key, Path.GetFileName(key.FilePath), key.FilePath);

            await RecoverFileEntry(fileEntry, filePath);
        }

        internal async Task RecoverDriveFileEntry(FileEntry fileEntry, string localFilePath)
        {
            await RecoverFileEntryCore(fileEntry, localFilePath);
        }

        internal Task OpenTemporaryFile(string filePath, IFileNameFormatter fileNameFormatter = null)
        {
            return OpenTemplateFileCore(filePath, fileNameFormatter);
        }

        internal Task OpenUserTemplateFile(string filePath)
        {
            return OpenTemplateFileCore(filePath);
        }

        internal Task OpenTemplateFile(string filePath, string templateFileName)
        {
            OriginalTemplateFileName = templateFileName;
            return OpenTemplateFileCore(filePath);
        }

        /// <summary>
        /// Every template or temporary open gets a fresh NewFileKey, so a later save never
        /// overwrites the template file.
        /// </summary>
        private Task OpenTemplateFileCore(string filePath, IFileNameFormatter fileNameFormatter = null)
        {
            var key = fileNameFormatter != null ? recoveryFilesManager.CreateAndAddNewFileKey(fileNameFormatter) : recoveryFilesManager.CreateAndAddNewFileKey(NewFileFormat);
            return OpenTemplateFile(filePath, key);
        }

        /// <summary>
        /// Uploads a new cloud file under parentId. Because the server key is not known yet, the
        /// work runs under a temporary key built from the cloud path; after the upload, the
        /// recovery and cache entries move to the server's key and CurrentFile switches to it.
        /// </summary>
        internal async Task<FileResult> SaveInNewDriveFile(IFileSyncer fileSyncer, string parentId, string fileName, string cloudPath, string saveAsType, string saveExtension, CancellationToken cancellationToken)
        {
            ThrowIfDisposed();

            var contentTypeFileFn = PrepareSaveAs(saveAsType, saveExtension);
            using var cursorScope = waitCursor.Begin();
            try
            {
                BeginSave();

                var currentUserAccountId = brivoViaService.User.Account;
                var cloudFileId = new CloudFileId(currentUserAccountId, cloudPath);
                var tempKey = new CloudFileKey(currentUserAccountId, cloudFileId);
                // Throws if another instance already holds an entry for this cloud key.
                EnsureCanSaveAs(tempKey);

                var filePath = cloudDataManager.GenerateFileName(Path.GetExtension(fileName));
                recoveryFilesManager.Add(tempKey, FileState.Recovered);
                cloudDataManager.Add(tempKey, filePath, fileName, cloudPath);

                var session = FileSession.NewUserSession();
                string contentType;
                string key;
                FileResult fileResult;

                try
                {
                    contentType = await contentTypeFileFn(filePath);

                    Syncing = true;
                    // Started without awaiting, so the reload inside ReloadAndEnableCollaboration
                    // can overlap the upload.
                    var uploadResult = fileSyncer.Sync(brivoViaService.User.Account, brivoViaService.User.Token, parentId, filePath, fileName, session, cancellationToken);
                    fileResult = await ReloadAndEnableCollaboration(filePath, uploadResult);
                    key = fileResult.Key;

                    // A cloud document keeps no lock on a local file, so any lock held from a
                    // local origin is released.
                    ReleaseFileLock();

                    OnSaveSucceeded();
                }
                catch
                {
                    SaveFailed();
                    // Only the temporary recovery entry is removed here; the outer catch then
                    // marks the save unsuccessful and rethrows.
                    recoveryFilesManager.Remove(tempKey);
                    throw;
                }

                var newFileId = new CloudFileId(currentUserAccountId, key);
                var newKey = new CloudFileKey(currentUserAccountId, newFileId);
                // The order matters: the current key's temp folder moves to the temporary key, the
                // temporary key is renamed to the server key, and only then is the old entry
                // removed.
                recoveryFilesManager.SwapTempFolder(CurrentFileKey, tempKey);
                recoveryFilesManager.ReplaceKey(tempKey, newKey);
                cloudDataManager.ReplaceKey(tempKey, newKey);
                recoveryFilesManager.Remove(CurrentFileKey);

                var newFileEntry = new FileEntry(newKey, fileName, cloudPath, session);

                // The key differs, so SaveSucceeded replaces CurrentFile, the local path and the
                // error-report registration.
                SaveSucceeded(newFileEntry, filePath, contentType);
                recoveryFilesManager.ChangeState(CurrentFile.FileKey, FileState.Recovered);

                LastSaveSuccessful = true;
                IsOpenedAsNew = false;
                IsOpenSharedLink = false;
                IsReadOnly = false;

                ReloadTraceItems(fileResult);


                RaisePropertyChanged(nameof(IsDriveFile));
                RaisePropertyChanged(nameof(SavedToTelreZo));
                RaisePropertyChanged(nameof(SavedToThisPC));
                return fileResult;
            }
            catch
            {
                LastSaveSuccessful = false;
                throw;
            }
            finally
            {
                Syncing = false;
                EndSave();
            }
        }

        /// <summary>
        /// Same flow as SaveInNewDriveFile, but the target cloud key is already known, so no
        /// rekeying after the upload is needed; the upload cannot be cancelled.
        /// </summary>
        internal async Task<FileResult> SaveInExistingDriveFile(IFileSyncer fileSyncer, CloudFileKey newKey, string fileName, string cloudPath, string saveAsType, string selectedSaveExtension)
        {
            ThrowIfDisposed();

            var contentTypeFileFn = PrepareSaveAs(saveAsType, selectedSaveExtension);
            using var cursorScope = waitCursor.Begin();
            try
            {
                BeginSave();

                EnsureCanSaveAs(newKey);

                var filePath = cloudDataManager.GenerateFileName(Path.GetExtension(fileName));
                recoveryFilesManager.Add(newKey, FileState.Recovered);
                cloudDataManager.Add(newKey, filePath, fileName, cloudPath);

                var session = FileSession.NewUserSession();
                string contentType;
                FileResult fileResult;

                try
                {
                    contentType = await contentTypeFileFn(filePath);

                    Syncing = true;

                    var fileId = newKey.FileId.ToFileId();
                    var uploadResult = fileSyncer.Sync(brivoViaService.User.Account, brivoViaService.User.Token, fileId, filePath, session, CancellationToken.None);
                    fileResult = await ReloadAndEnableCollaboration(filePath, uploadResult);

                    ReleaseFileLock();

                    OnSaveSucceeded();
                }
                catch
                {
                    SaveFailed();
                    recoveryFilesManager.Remove(newKey);
                    throw;
                }
                finally
                {
                    // Syncing is cleared as soon as the upload step ends, before the key and state
                    // updates below.
                    Syncing = false;
                }

                recoveryFilesManager.SwapTempFolder(CurrentFileKey, newKey);
                recoveryFilesManager.Remove(CurrentFileKey);

                var newFileEntry = new FileEntry(newKey, fileName, cloudPath, session);
                SaveSucceeded(newFileEntry, filePath, contentType);
                recoveryFilesManager.ChangeState(CurrentFile.FileKey, FileState.Recovered);

                LastSaveSuccessful = true;
                IsOpenedAsNew = false;
                IsOpenSharedLink = false;
                IsReadOnly = false;

                ReloadTraceItems(fileResult);

                RaisePropertyChanged(nameof(IsDriveFile));
                RaisePropertyChanged(nameof(SavedToTelreZo));
                RaisePropertyChanged(nameof(SavedToThisPC));

                return fileResult;
            }
            catch
            {
                LastSaveSuccessful = false;
                throw;
            }
            finally
            {
                EndSave();
            }
        }

        internal void EnsureCanSaveAs(CloudFileKey newKey)
        {
            if (!recoveryFilesManager.CanSaveAs(newKey))
                throw new FileAlreadyOpenedInAnotherInstanceExeption("The file has been opened in another instance!");
        }

        /// <summary>
        /// A null parameter selects the one-argument export overload.
        /// </summary>
        internal async Task ExportToPdfInternal(string filepath, object parameter = null)
        {
            using var cursorScope = waitCursor.Begin();
            if (parameter == null)
                await ExportToPdfAsync(filepath);
            else
                await ExportToPdfAsync(filepath, parameter);
        }

        public abstract void LoadDocumentProperties(BindingList<FileMenuInfoPropertyViewModel> properties);

        /// <summary>The Info page's rows of the document's file: its size, last change and creation (an unsaved document's say so).</summary>
        protected void LoadFileProperties(BindingList<FileMenuInfoPropertyViewModel> properties)
        {
            // The path may be empty for a document that has never been saved, in which case there
            // is no file to inspect.
            FileInfo file = string.IsNullOrEmpty(LocalFilePath) ? null : new FileInfo(LocalFilePath);
            // True only when a local path is set and the file exists on disk; otherwise the rows
            // show placeholders.
            bool saved = file?.Exists == true;
            properties.Add(new FileMenuInfoPropertyViewModel
            {
                PropertyName = OfficeSuite.Localization.LocalizersRegistry.Localize("miFileMenuInfoSize"),
                PropertyValue = saved ? file.Length.ToKBytesString(1) : OfficeSuite.Localization.LocalizersRegistry.Localize("miFileMenuInfoNotSavedYet"),
            });
            properties.Add(new FileMenuInfoPropertyViewModel
            {
                PropertyName = OfficeSuite.Localization.LocalizersRegistry.Localize("miFileMenuInfoLastModified"),
                PropertyValue = saved ? file.LastWriteTime.ToString("g") : "...",
            });
            properties.Add(new FileMenuInfoPropertyViewModel
            {
                PropertyName = OfficeSuite.Localization.LocalizersRegistry.Localize("miFileMenuInfoCreated"),
                PropertyValue = saved ? file.CreationTime.ToString("g") : "...",
            });
        }

        internal async Task ExportToHtmlInternal(string filePath)
        {
            using var cursorScope = waitCursor.Begin();
            await ExportToHtmlAsync(filePath);
        }

        /// <summary>
        /// The current key must be a CloudFileKey, otherwise the cast throws. After CanRestore lets
        /// other processes close, the server restores the revision as a file with a new key, and
        /// every record and CurrentFile switch to that key, editable again.
        /// </summary>
        internal async Task RestoreToLatestFileVersion()
        {
            var currentFile = (CloudFileKey)CurrentFileKey;

            if (CanRestore(currentFile))
            {
                var fileId = new FileId
                {
                    Account = currentFile.FileId.Account,
                    Key = currentFile.FileId.FileKey
                };

                var user = brivoViaService.User;

                var result = await brivoViaService.Api.RestoreRevision(user.Account, user.Token, fileId, currentFile.Version, CancellationToken.None);
                var details = await brivoViaService.Api.FileDetails(user.Account, user.Token, user.Account, result.Key, CancellationToken.None);
                var newKey = new CloudFileKey(user.Account, result.Account, result.Key);
                var cloudPath = DriveFilePath.GetCloudPath(details);
                var fileName = details.Name;

                // Clears any unused leftover entry under the restored key before the current entry
                // is renamed to it.
                recoveryFilesManager.RemoveIfNotUsed(newKey);
                recoveryFilesManager.ReplaceKey(currentFile, newKey);
                cloudDataManager.ReplaceKey(currentFile, newKey, fileName, cloudPath);

                CurrentFile = new FileEntry(newKey, fileName, cloudPath );
                IsReadOnly = false;
            }
        }

        /// <summary>
        /// Exports a PDF into a temporary cloud entry and uploads it as a new file under parentId;
        /// the temporary recovery entry is removed in finally and CurrentFile does not change.
        /// </summary>
        internal async Task ExportDriveFile(IFileSyncer fileSyncer, string parentId, string fileName, string cloudPath, object exportParameter)
        {
            using var cursorScope = waitCursor.Begin();
            var currentUserAccountId = brivoViaService.User.Account;
            var cloudFileId = new CloudFileId(currentUserAccountId, cloudPath);
            var tempKey = new CloudFileKey(currentUserAccountId, cloudFileId);
            EnsureCanSaveAs(tempKey);

            var filePath = cloudDataManager.GenerateFileName(Path.GetExtension(fileName));
            recoveryFilesManager.Add(tempKey, FileState.Recovered);
            cloudDataManager.Add(tempKey, filePath, fileName, cloudPath);

            try
            {
                await ExportToPdfInternal(filePath, exportParameter);

                Syncing = true;
                var session = FileSession.NewUserSession();

                await fileSyncer.Sync(brivoViaService.User.Account, brivoViaService.User.Token, parentId, filePath, fileName, session, CancellationToken.None);
            }
            finally
            {
                Syncing = false;
                recoveryFilesManager.Remove(tempKey);
            }
        }

        /// <summary>
        /// Creates a collaboration for the cloud file, reconnects to a running session when
        /// allowed, downloads the file, and returns the collaboration view model that the open
        /// should use.
        /// </summary>
        internal async Task<ICollaborationViewModel> DownloadFileAndStartCollaborationIfEnabled(
            FileId id,
            string localFilePath,
            bool tryToReconnectToFile,
            IOpenFileProgress openFileProgress,
            CancellationToken cancellationToken)
        {
            var collab = collaborationManager.CreateCollaborationForFile(id.Key, id.Account, brivoViaService.User.Account, openFileProgress.InitialCollaborationSyncProgress, cancellationToken);
            string collaborateRevision = null;
            // A new collaboration is started on the server during the download only if the file
            // supports collaboration and no session is reconnected.
            var startCollaborationOnBrivoVia = collab.IsCollaborationSupportedOnCurrentFile;
            if (tryToReconnectToFile && await collab.TryConnectForFile())
            {
                // it is important we set initial pending operations
                // to 1 or greater, to prevent wrongful overwrites by
                // FileConverterWithCollaboration inside the extension
                collab.InitialPendingOperations = atLeastOnePendingOperation;
                collaborateRevision = collab.RevisionId;
                // After a reconnect, the download fetches the reconnected revision and must not
                // start a second session.
                startCollaborationOnBrivoVia = false;
                logger.LogInfo($"Reconnecting collaboration for file: {localFilePath} id: {id.Key} with revision: {collaborateRevision} and session: {collab.SessionId} and modelVersion: {collab.CollabModelVersion}");
            }

            try
            {
                await DownloadFileAndGetRevision(id, localFilePath, collaborateRevision, startCollaborationOnBrivoVia, collab, openFileProgress.DownloadProgress, cancellationToken);

                if (startCollaborationOnBrivoVia)
                {
                    // A newly started collaboration opens read-only unless the server grants write
                    // access.
                    IsReadOnly = collab.ShareAccess != ShareAccess.Write;
                    logger.LogInfo($"Downloaded file for collaboration: {localFilePath} id: {id.Key} with revision: {collab.RevisionId} and session: {collab.SessionId} and modelVersion: {collab.CollabModelVersion}");
                }
            }
            catch (ServerCodeErrorException ex) when (ex.Code == ApiErrorCode.collaborationIncompatibleAppVersion)
            {
                // An incompatible app version does not fail the open: the file is downloaded again
                // without collaboration and a disabled view model is returned.
                logger.LogInfo($"Failed to download file for collaboration: {localFilePath} id: {id.Key} because of incompatible app version");
                collab = collaborationManager.CreateCollaborationDisabledViewModel(ex);
                await DownloadFileAndGetRevision(id, localFilePath, collaborateRevision, startCollaborationOnBrivoVia: false, null, openFileProgress.DownloadProgress, cancellationToken);
                logger.LogInfo($"Downloaded file with disabled collaboration: {localFilePath} id: {id.Key}");
            }
            catch
            {
                // Any other failure stops the prepared collaboration before the exception
                // propagates.
                await collab?.Stop(this);
                throw;
            }
            openFileProgress?.CompleteDownload(collab.InitialPendingOperations > 0);

            return collab;
        }

        /// <summary>
        /// Works out the revision, session, model version and pending operations from one of three
        /// sources: a reconnected session, a new server session, or the local cache. The result
        /// must match localVersionKey, otherwise DifferentVersionFileCollaborationException is
        /// thrown. For example, a server revision other than localVersionKey ends in that
        /// exception.
        /// </summary>
        internal async Task<ICollaborationViewModel> TryStartCollaborationForLocalCachedFile(FileId fileId,
            string localVersionKey, bool tryToReconnectToFile)
        {
            var collab = collaborationManager.CreateCollaborationForFile(fileId.Key, fileId.Account, brivoViaService.User.Account, progress: null, default);
            string collaborateRevision, session;
            int modelVersion, pendingOperations;

            if (tryToReconnectToFile && await collab.TryConnectForFile())
            {
                collaborateRevision = collab.RevisionId;
                session = collab.SessionId;
                modelVersion = collab.CollabModelVersion;
                pendingOperations = collab.InitialPendingOperations;
                logger.LogInfo($"Reconnecting collaboration for local cached file with id: {fileId.Key} session: {session} revision: {collaborateRevision} modelVersion: {modelVersion}");
            }
            else if (collab.IsCollaborationSupportedOnCurrentFile && collaborationManager.StartCollaborationOnBrivoVia)
            {
                try
                {
                    var revisionAndSession = await brivoViaService.Api.UrlRevisionAndSession(
                        brivoViaService.User.Account,
                        brivoViaService.User.Token,
                        fileId, null, CancellationToken.None, MaxCollabModelVersion, CollaborationMode);

                    collaborateRevision = revisionAndSession.Revision;
                    session = revisionAndSession.Session;
                    modelVersion = revisionAndSession.CollabModelVersion;
                    pendingOperations = revisionAndSession.Operations;
                    logger.LogInfo($"Starting collaboration for local cached file with id: {fileId.Key} session: {session} revision: {collaborateRevision} modelVersion: {modelVersion}");
                }
                catch (ServerUnavailableException ex)
                {
                    logger.LogInfo($"Failed to start collaboration for local cached file: {fileId.Key} due to web exception: {ex.Message}");
                    // An unreachable server returns a disabled view model, skipping the version
                    // check, so the file still opens without collaboration.
                    return collaborationManager.CreateCollaborationDisabledViewModel(ex);
                }
                catch (ServerCodeErrorException ex) when (ex.Code == ApiErrorCode.collaborationIncompatibleAppVersion)
                {
                    logger.LogInfo($"Failed to start collaboration for local cached file: {fileId.Key} due to app incompatible version");
                    return collaborationManager.CreateCollaborationDisabledViewModel(ex);
                }
            }
            else
            {
                // Without collaboration, the local version is taken as the revision, so the
                // version check below always passes, and a random session id is made.
                collaborateRevision = localVersionKey;
                session = Guid.NewGuid().ToString();
                modelVersion = MaxCollabModelVersion;
                pendingOperations = 0; // this case never involves downloading a file (strange)
            }

            collab.RevisionId = collaborateRevision;
            collab.SessionId = session;
            collab.CollabModelVersion = modelVersion;
            collab.InitialPendingOperations = pendingOperations;

            if (collaborateRevision == localVersionKey)
                return collab;

            throw new DifferentVersionFileCollaborationException(collab);
        }

        /// <summary>
        /// Sends the collaboration's pending changes with the wait cursor and Syncing set; a
        /// WebException is swallowed here, and the modified flag is cleared afterwards.
        /// </summary>
        internal async Task SyncCollaboration()
        {
            using var cursorScope = waitCursor.Begin();
            Syncing = true;

            try
            {
                await Collaboration.Save();
            }
            catch (WebException)
            {
                // already handled
            }
            finally
            {
                Syncing = false;
            }

            IsModified = false;
        }

        /// <summary>
        /// Uploads a local file that sits inside the sync folder. A file the sync client already
        /// maps is synced to its id; otherwise it is uploaded as a new file under the mapped parent
        /// folder, or under folders created to match the path. Collaboration and the mapping are
        /// then refreshed.
        /// </summary>
        private async Task SyncFile(IFileSyncer fileSyncer, LocalFileKey localFile, FileSession session, ProfileResponce userProfile, CancellationToken cancellationToken)
        {
            Syncing = true;
            var account = brivoViaService.User.Account;
            var token = brivoViaService.User.Token;

            try
            {
                var mappedFile = await telreZoIntegration.TryGetSyncedFileByPath(account, localFile.FilePath, cancellationToken);

                Task<FileResult> resultTask;
                if (mappedFile.IsSuccess)
                {
                    var id = new FileId
                    {
                        Account = mappedFile.Response.Account,
                        Key = mappedFile.Response.Key
                    };

                    resultTask = fileSyncer.Sync(account, token, id, localFile.FilePath, session, cancellationToken);
                }
                else
                {
                    string parentPath = Path.GetDirectoryName(localFile.FilePath);

                    var mappedFolder = await telreZoIntegration.TryGetSyncedFileByPath(account, parentPath, cancellationToken);

                    string parent;
                    if (mappedFolder.IsSuccess)
                    {
                        parent = mappedFolder.Response.Key;
                    }
                    else
                    {
                        var directoriesForCreation = GetDirectoriesForCreation(localFile, userProfile);

                        var creationResult = await brivoViaService.Api.MakePath(account, token, directoriesForCreation, CancellationToken.None);

                        // MakePath returns the created chain, and its last element, the deepest
                        // folder, becomes the parent.
                        parent = creationResult.Last().Key;
                    }

                    var filename = Path.GetFileName(localFile.FilePath);

                    resultTask = fileSyncer.Sync(account, token, parent, localFile.FilePath, filename, session, CancellationToken.None);
                }

                var result = await ReloadAndEnableCollaboration(localFile.FilePath, resultTask);

                ReloadTraceItems(result);

                UpdateMappedData(localFile, result.Account, result.Key);

                RaiseDriveProperties();
            }
            catch (OperationCanceledException)
            {
                // don't crash when the sync is canceled
            }
            catch (Exception e)
            {
                QuareFen.Logging.Log.WriteError(nameof(OfficeDocumentViewModel), $"Failed to sync file {localFile.FilePath} {e}");
                dialogService.ShowGenericError();
            }
            finally
            {
                Syncing = false;
            }
        }

        /// <summary>
        /// Lists the folders between the sync root and the file, outermost first. For a root
        /// C:\Sync and a file C:\Sync\A\B\doc.docx, "B" is inserted, then "A" in front of it, and
        /// the loop stops at C:\Sync, giving A, B.
        /// </summary>
        private List<string> GetDirectoriesForCreation(LocalFileKey localFile, ProfileResponce userProfile)
        {
            var result = new List<string>();

            string currentDirectory = Path.GetDirectoryName(localFile.FilePath);

            while (currentDirectory.StartsWith(userProfile.SyncRoot) && currentDirectory.Length != userProfile.SyncRoot.Length)
            {
                var directoryName = Path.GetFileName(currentDirectory);
                result.Insert(0, directoryName);

                currentDirectory = Path.GetDirectoryName(currentDirectory);
            }

            return result;
        }

        /// <summary>
        /// Stores the mapping both in the recovery manager and on the key object, so later checks
        /// on CurrentFile see it at once.
        /// </summary>
        private void UpdateMappedData(LocalFileKey localFile, string account, string key)
        {
            var mappingData = new MappedFile(account, key);
            recoveryFilesManager.SetMappedFile(localFile, mappingData);
            localFile.MappedFile = mappingData;
            RaiseDriveProperties();
        }

        /// <summary>
        /// Collaboration-capable files are recorded as Locked rather than Modified.
        /// </summary>
        private FileState ModifiedFileState()
        {
            if (Collaboration.IsCollaborationSupportedOnCurrentFile)
                return FileState.Locked;
            return FileState.Modified;
        }

        /// <summary>
        /// Runs after HasProtection changes: a protected file loses an active collaboration, and
        /// otherwise the collaboration reads the document's current state.
        /// </summary>
        private async void UpdateCollaborationFromDocumentModel()
        {
            if (Collaboration?.IsCollaborationSupportedOnCurrentFile == true && HasProtection)
                await SetCollaboration(collaborationManager.CreateCollaborationDisabledViewModel(new CollaborationDisabledForProtectedFileException()));
            else
                Collaboration?.UpdateFromCollaborationDocumentModel(this);
        }

        private void Collaboration_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // NeedsSave and CanSave depend on IsAutoSaveEnabled, so only that property triggers a
            // refresh.
            if (e.PropertyName == nameof(Collaboration.IsAutoSaveEnabled))
                NotifySaveStateChanged();
        }

        private void NotifySaveStateChanged()
        {
            NotifyPropertyChanged(nameof(NeedsSave));
            NotifyPropertyChanged(nameof(CanSave));
        }

        private void TranslationViewModel_OnTranslationSuccess()
        {
            NotifyTranslationPropertiesChanged();
        }

        private void NotifyTranslationPropertiesChanged()
        {
            NotifyPropertyChanged(nameof(TranslationAvailable));
            NotifyPropertyChanged(nameof(TranslationDebugString));
        }

        /// <summary>
        /// Builds indented JSON with the translation switch, the mode's translation flag and the
        /// default and shortlisted destination languages, for display as a debug string.
        /// </summary>
        private string GetTranslationDebugString()
        {
            var debugDictionary = new Dictionary<string, object>
            {
                { "isTranslationEnabled", translationConfigProvider.GetIsTranslationEnabled() },
                { "hasTranslationFeature", ApplicationMode?.IsTranslationSupported ?? false },
                { "defaultDestinationLanguageId", TranslationSettings.DefaultDestinationLanguageId },
                { "shortlistOfDestinationLanguages", TranslationSettings.ShortlistOfDestinationLanguages }
            };

            return JsonConvert.SerializeObject(debugDictionary, Newtonsoft.Json.Formatting.Indented);
        }

        public virtual IEnumerable<int> GetDocumentLanguages()
        {
            return Enumerable.Empty<int>();
        }

        /// <summary>
        /// Set by shared-link opens and cleared by saves; it feeds SavedToTelreZo and the title.
        /// </summary>
        private bool IsOpenSharedLink
        {
            get { return _isOpenSharedLink; }
            set
            {
                if (_isOpenSharedLink != value)
                {
                    _isOpenSharedLink = value;
                    NotifyPropertyChanged(nameof(Title));
                    NotifyPropertyChanged(nameof(SavedToTelreZo));
                }
            }
        }

        public bool IsSessionEnding => sessionEndManager.IsSessionEnding;

        /// <summary>
        /// Creates the translation view model when translation is available and clears it
        /// otherwise; a failure to create it goes to telemetry and leaves the earlier value in
        /// place.
        /// </summary>
        public void InitializeTranslation()
        {
            NotifyPropertyChanged(nameof(TranslationAvailable));
            if (TranslationAvailable)
            {
                try
                {
                    TranslationViewModel = CreateTranslationViewModel();
                }
                catch (Exception e)
                {
                    telemetry.SendException(e, false);
                }
            }
            else
            {
                TranslationViewModel = null;
            }
        }

        virtual protected DocumentTranslationViewModel CreateTranslationViewModel()
        {
            return new DocumentTranslationViewModel(this, translator, TranslationSettings, CommonServiceLocator.GA4Analytics, UserProvider, false, null);
        }

        public void InitializeAIAssistant()
        {
            RaisePropertyChanged(nameof(AIAssistantAvailable));
        }

        #region ICollaborationDocumentViewModel

	    /// <summary>
	    /// Downloads the file at the given version; when a collaboration is being started on the
	    /// server and the response carries a session, its revision, session, model version, access
	    /// and pending operations are copied into collab. If the download throws, the response is
	    /// null and nothing is copied.
	    /// </summary>
	    public async Task DownloadFileAndGetRevision(FileId id, string filePath, string version,
            bool startCollaborationOnBrivoVia, ICollaborationViewModel collab,
            IDownloadProgress progress = null, CancellationToken cancellationToken = default)
        {
            UrlRevisionAndSession urlRevisionAndSession = null;
            var user = brivoViaService.User;

            var brivoViaFileDownloader = new BrivoViaFileDownloader(brivoViaService.Api, fileDownloader);
            try
            {
                urlRevisionAndSession = await brivoViaFileDownloader.Download(user,
                    startCollaborationOnBrivoVia, id, version, MaxCollabModelVersion, filePath, CollaborationMode,
                    progress, cancellationToken);
            }
            finally
            {
                if (startCollaborationOnBrivoVia && collab is not null && urlRevisionAndSession?.Session is not null)
                {
                    collab.RevisionId = urlRevisionAndSession.Revision;
                    collab.SessionId = urlRevisionAndSession.Session;
                    collab.CollabModelVersion = urlRevisionAndSession.CollabModelVersion;
                    collab.ShareAccess = ShareAccessFactory.FromBrivoViaString(urlRevisionAndSession.ShareAccess);
                    collab.InitialPendingOperations = urlRevisionAndSession.Operations;
                }
            }
        }

        public virtual Microsoft.Win32.SaveFileDialog SaveFileDialog()
        {
            return new Microsoft.Win32.SaveFileDialog();
        }

        /// <summary>
        /// Passed to the server as the highest supported collaboration model and used as the
        /// fallback version.
        /// </summary>
        protected virtual int MaxCollabModelVersion => 0;
        protected virtual CollaborationMode CollaborationMode => CollaborationMode.Origin;

        /// <summary>
        /// Returns the collaboration's model version, or maxVersion when there is no collaboration
        /// or its version is negative; for example, -1 gives maxVersion and 2 gives 2.
        /// </summary>
        protected int GetCollaborationVersion(ICollaborationViewModel collab, int maxVersion)
        {
            if (collab == null || collab.CollabModelVersion < 0)
                return maxVersion;

            return collab.CollabModelVersion;
        }

        #endregion ICollaborationDocumentViewModel

        public virtual void ProtectDocument(string password)
        {
            HasProtection = true;
        }

        public virtual bool RemoveProtection(string password)
        {
            HasProtection = false;
            return false;
        }

        /// <summary>
        /// Creates the position service on first use, then looks up a saved position for the
        /// current key only when the feature is enabled.
        /// </summary>
        public bool TryGetRecentDocumentPosition(out string position)
        {
            if (recentDocPositions == null)
                recentDocPositions = new RecentDocumentPositionsService(logger, applicationSettingsRepository);
                
            position = null;
            if (RecentDocumentPositionsEnabled)
                return recentDocPositions?.TryGetDocumentPosition(CurrentFileKey, out position) == true;
            return false;
        }

        /// <summary>
        /// The user setting wins when it has a value; otherwise the window's default applies, and
        /// without a window the feature is off.
        /// </summary>
        private bool RecentDocumentPositionsEnabled => applicationSettingsRepository.Read<IDocumentPositionsSettings>().SupportRecentDocPositions 
            ?? EldaNix.Current?.WindowViewModel?.RecentDocumentPositionsEnabledDefault == true;

        #region Protected methods

        protected virtual string GetCurrentDocumentPosition()
        {
            return string.Empty;
        }

        /// <summary>
        /// Returns a deferred writer so each caller decides the target path: a temporary file under
        /// the lock handling, or the cloud cache path for drive saves.
        /// </summary>
        protected virtual Func<string, Task<string>> PrepareSaveAs(string fileType, string selectedSaveExtension)
        {
            return (filepath) => SaveAsAsync(filepath, fileType, selectedSaveExtension);
        }

        protected abstract Task<string> SaveAsAsync(string filepath, string fileType, string selectedSaveExtension = "");

        protected abstract Task New(string tempFolder);

        protected abstract Task<string> OpenAsync(string filepath, string tempDir);

        protected abstract Task<string> OpenTemplateAsync(string filePath, string tempDir);

        protected abstract Task RecoverAsync(string filepath, string tempDir);

        /// <summary>
        /// Resolves the model version from the collaboration, then falls through the overloads
        /// below to the two-argument abstract OpenAsync unless a subclass overrides one of them.
        /// </summary>
        protected virtual Task<string> OpenAsync(string filepath, string tempDir, ICollaborationViewModel collabModel)
        {
            return OpenAsync(filepath, tempDir, GetCollaborationVersion(collabModel, MaxCollabModelVersion));
        }

        protected virtual Task<string> OpenAsync(string filepath, string tempDir, int collabModelVersion)
        {
            return OpenAsync(filepath, tempDir);
        }

        protected virtual Task ExportToPdfAsync(string filepath)
        {
            throw new NotImplementedException();
        }

        protected virtual Task ExportToPdfAsync(string filepath, object parameter)
        {
            throw new NotImplementedException();
        }


        protected virtual Task ExportToHtmlAsync(string filePath)
        {
            throw new NotImplementedException();
        }

        protected async Task SaveCopyAsync(string fileName, string fileType)
        {
            using var cursorScope = waitCursor.Begin();
            await SaveCopyCoreAsync(fileName, fileType);
        }

        protected abstract Task SaveCopyCoreAsync(string fileName, string fileType);

        /// <summary>
        /// Runs the synchronous Close and returns a completed task; an exception from Close is
        /// carried by the task instead of being thrown here.
        /// </summary>
        protected virtual Task CloseAsyncCore()
        {
            var closeTask = new TaskCompletionSource<bool>();
            try
            {
                Close();
                closeTask.SetResult(true);
            }
            catch (Exception ex)
            {
                closeTask.SetException(ex);

            }

            return closeTask.Task;
        }

        protected abstract void Close();

        /// <summary>
        /// Runs once: later calls return at once. Disposing releases the lock, stops collaboration
        /// in the background with logged failures, closes, updates the recovery entry and removes
        /// the event subscriptions.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (disposing)
            {
                ReleaseFileLock();

                Collaboration?.Stop(this)?.Forget(logger);
                Close();
                OnClose();
                
                authorSettingsDisposable?.Dispose();
                brivoViaService.UserInfoChanged -= BrivoViaService_UserInfoChanged;
                ApplicationMode.ModeChanged -= ApplicationMode_ModeChanged;
            }

            _disposed = true;
        }

        protected virtual MiraLor.ViewModels.Collaboration.IDocumentCollaborationDelegate CreateDocumentCollaborationDelegate()
        {
            return null;
        }

        /// <summary>
        /// Registers the multi-session key as Opened before reading, and removes it again if the
        /// open fails; no lock is taken.
        /// </summary>
        protected async Task OpenMultisessionLocalFile(string filePath)
        {
            MultiSessionLocalFileKey key = new MultiSessionLocalFileKey(filePath);
            var fileEntry = new FileEntry(key, Path.GetFileName(filePath), filePath);

            recoveryFilesManager.Add(fileEntry.FileKey, FileState.Opened);

            try
            {
                await OpenFileEntryCore(fileEntry, filePath, false, null);
                IsReadOnly = false;
            }
            catch
            {
                recoveryFilesManager.Remove(fileEntry.FileKey);
                throw;
            }
        }

        /// <summary>
        /// Marks the recovery entry Recovered only when nothing is left to save, then publishes
        /// DocumentSavedEvent after every attempt, including failed ones. CurrentFile must be set
        /// whenever NeedsSave is false.
        /// </summary>
        protected virtual void EndSave()
        {
            IsSaving = false;
            if (!NeedsSave)
                recoveryFilesManager.ChangeState(CurrentFile.FileKey, FileState.Recovered);

            Messenger?.GetEvent<DocumentSavedEvent>()?.Publish();
        }

        protected virtual void BeginSave()
        {
            IsSaving = true;
        }

        protected virtual void SaveSucceeded()
        {
        }

        protected virtual void SaveFailed()
        {
        }

        /// <summary>
        /// The source is opened through the file system abstraction and copied into the caller's
        /// stream, which stays open for the caller.
        /// </summary>
        protected async Task ReplaceFileContent(FileStream destinationFileStream, string sourceFilePath)
        {
            using (Stream source = fileSystem.FileOpenRead(sourceFilePath))
            {
               // We need to set the file's length to 0 because of a problem with x_TMG_MINT_x... files.
               // They are of variable size and new ones are smaller than older ones,
               // so we need to cut the tail, the end of the stream before writing the new file.
               destinationFileStream.SetLength(0);
               destinationFileStream.Flush();
               await source.CopyToAsync(destinationFileStream);
               destinationFileStream.Flush();
            }
        }

        protected void RaiseDocumentOpened(DocumentOpenedEventArgs e)
        {
            DocumentOpened?.Invoke(this, e);
        }

        #endregion Protected methods

        #region Private methods

        /// <summary>
        /// Records the saved timestamp, then runs the subclass hook.
        /// </summary>
        private void OnSaveSucceeded()
        {
            RecordFileSavedSignal();
            SaveSucceeded();
        }

        /// <summary>
        /// Stores the open time and path in one atomic settings update; non-local documents pass a
        /// null path. Failures are logged only.
        /// </summary>
        private void RecordFileOpenedSignal(string filePath)
        {
            try
            {
                sharedSettingsRepository.ReadWriteAtomic((IActivationNotificationSettings settings) =>
                {
                    settings.LastFileOpenedUtc = DateTime.UtcNow;
                    settings.LastDocumentPath = filePath;
                });
            }
            catch (Exception ex)
            {
                logger.LogError("Failed to record the file opened signal.", ex);
            }
        }

        private void RecordFileSavedSignal()
        {
            try
            {
                sharedSettingsRepository.Write((IActivationNotificationSettings settings) =>
                {
                    settings.LastFileSavedUtc = DateTime.UtcNow;
                });
            }
            catch (Exception ex)
            {
                logger.LogError("Failed to record the file saved signal.", ex);
            }
        }

        /// <summary>
        /// Replaces the trace items with the cloud directory that the sync integration derives from
        /// the file result.
        /// </summary>
        private void ReloadTraceItems(FileResult fileResult)
        {
            TraceItems.Clear();
            TraceItems.AddRange(telreZoLocations.GetCloudDirectory(fileResult));
        }

        /// <summary>
        /// Switches CurrentFile, the error-report registration and the local path only when the key
        /// changes; the content type and the non-empty flag are updated on every successful save.
        /// </summary>
        private void SaveSucceeded(FileEntry fileEntry, string localFilePath, string contentType)
        {
            var oldKey = CurrentFile.FileKey;
            var newKey = fileEntry.FileKey;

            if (!oldKey.Equals(newKey))
            {
                werFile.Unregister();
                CurrentFile = fileEntry;
                werFile.Register(localFilePath);
                this.localFilePath = localFilePath;
            }

            SetRealFileType(contentType);
            IsEmpty = false;
        }

        /// <summary>
        /// Builds restart arguments from the key type: new, local, cloud or shared link. Any other
        /// key throws ArgumentException, which the CurrentFile setter and RestartCommandLine catch.
        /// </summary>
        private string GetArgumentsForRecover(FileEntry fileEntry)
        {
            if (fileEntry.FileKey is NewFileKey)
                return ArgumentsBuilder.GetRecoverNewFileArguments(fileEntry.FileName);

            if (fileEntry.FileKey is LocalFileKey localKey)
                return ArgumentsBuilder.GetOpenLocalFileArguments(localKey.FilePath);

            if (fileEntry.FileKey is CloudFileKey cloudKey)
                return ArgumentsBuilder.GetOpenCloudFileArguments(cloudKey.FileId.FileKey, cloudKey.Account, fileEntry.FileName, fileEntry.FilePath, cloudKey.FileId.Account);

            if (fileEntry.FileKey is SharedLinkKey sharedLinkKey)
                return ArgumentsBuilder.GetOpenSharedLinkArguments(sharedLinkKey.FileId.Account, sharedLinkKey.FileId.FileKey, fileEntry.FileName);

            throw new ArgumentException("Unsupported file key");
        }

        private void SetRealFileType(string type)
        {
            RealContentType = type;
            recoveryFilesManager.SetRealContentType(CurrentFile.FileKey, type);
        }

        private void BrivoViaService_UserInfoChanged(object sender, UserInfoArgs e)
        {
            // The handler may run on another thread, so the check is posted to the UI dispatcher,
            // and authors are reloaded only when the login state actually flips.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (e.OldUser?.IsLogged != e.NewUser?.IsLogged)
                    _authors.OnLogInLogOut(e.NewUser?.IsLogged ?? false);
            }));
        }

        private void ApplicationMode_ModeChanged(object sender, ApplicationModeChangedEventArgs e)
        {
            InitializeAIAssistant();
        }

        /// <summary>
        /// Reloads authors when their settings change, or runs the initial load if it has not
        /// finished yet.
        /// </summary>
        private async void AuthorSettings_PropertiesChanged(IEnumerable<string> propertyNames)
        {
            if (_authors.IsInitializeFinished)
                _authors.Load();
            else
                await _authors.InitialLoad();
        }

        /// <summary>
        /// With a current file and no session end, the recovery entry is removed, or marked
        /// Modified while a recovery is in progress. During a session end the entry is kept and the
        /// position saved. The document is then marked empty.
        /// </summary>
        private void OnClose()
        {
            if (HasCurrentFile)
            {
                if (!IsSessionEnding)
                {
                    if (recoveryFilesManager.Contains(CurrentFile.FileKey))
                    {
                        if (_recovering)
                            recoveryFilesManager.ChangeState(CurrentFile.FileKey, FileState.Modified);
                        else
                            recoveryFilesManager.Remove(CurrentFile.FileKey);
                    }
                }
                else
                {
                    SaveCurrentDocumentPosition();
                }

                werFile.Unregister();
                IsEmpty = true;
            }
        }

        private void ThrowIfDisposed()
        {
            if (_disposed)
                throw new ObjectDisposedException(nameof(OfficeDocumentViewModel), "Disposed object is called");
        }

        /// <summary>
        /// Opens the file ReadWrite with FileShare.Read, so other processes can only read it; any
        /// failure is wrapped in AcquireFileLockException with the path.
        /// </summary>
        private void AcquireFileLock(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                throw new ArgumentNullException(nameof(filePath));

            try
            {
                lockStream = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
            }
            catch (Exception ex)
            {
                throw new AcquireFileLockException($"Acquire file lock exception '{filePath}'", ex);
            }
        }

        private void ReleaseFileLock()
        {
            lockStream?.Close();
            lockStream = null;
        }

        /// <summary>
        /// Three paths: write through the held lock when it is on the same full path; write through
        /// a new locking handle that then replaces the old lock; or, without lock support, let the
        /// writer save directly.
        /// </summary>
        private async Task<string> HandleSaveAsLock(string filePath, Func<string, Task<string>> save)
        {
            string contentType = string.Empty;

            if (IsLockSupported)
            {
                // Path.GetFullPath normalizes the target, so a relative path still matches the
                // lock's absolute name.
                if (lockStream != null && lockStream.Name == Path.GetFullPath(filePath))
                {
                    contentType = await HandleSaveAsLockInternal(lockStream, save);
                }
                else
                {
                    FileStream tempStream = null;
                    bool targetExisted = fileSystem.FileExists(filePath);
                    try
                    {
                        // OpenOrCreate creates the target when it is missing, which is why
                        // targetExisted is recorded beforehand.
                        tempStream = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
                        contentType = await HandleSaveAsLockInternal(tempStream, save);
                        ReleaseFileLock();
                        lockStream = tempStream;
                    }
                    catch (Exception ex)
                    {
                        // A failed save closes the new handle and keeps the old lock. A cancelled
                        // save deletes the target, which may be a half-written or newly created
                        // file; another failure deletes it only when the save created it (the
                        // content of a file that was there is replaced only after a whole write).
                        tempStream?.Close();
                        if (ex is OperationCanceledException || !targetExisted)
                            fileSystem.DeleteFileSafely(filePath);
                        throw;
                    }
                }
            }
            else
            {
                contentType = await save(filePath);
            }

            return contentType;
        }

        /// <summary>
        /// The writer saves to a temporary file whose bytes are then copied into the locked stream,
        /// so the locked file is touched only after a complete write. The temporary file is deleted
        /// in every case.
        /// </summary>
        private async Task<string> HandleSaveAsLockInternal(FileStream fileLockStream, Func<string, Task<string>> save)
        {
            string tempFilePath = fileSystem.GetTempFileName();
            try
            {
                string contentType = await save(tempFilePath);
                await ReplaceFileContent(fileLockStream, tempFilePath);
                return contentType;
            }
            finally
            {
                fileSystem.DeleteFileSafely(tempFilePath);
            }
        }

        /// <summary>
        /// Writes first; only after a successful write does the recovery entry move to the new key
        /// and the cached cloud entry of the old key go away, before CurrentFile and the type are
        /// updated. A failure marks the last save unsuccessful and leaves the key unchanged.
        /// </summary>
        private async Task SaveAsCore(FileEntry newFileEntry, string filePath, string fileType, string saveExtension, Func<string, Task<string>> save)
        {
            ThrowIfDisposed();

            try
            {
                var contentType = await HandleSaveAsLock(filePath, save);

                var oldKey = CurrentFile.FileKey;
                var newKey = newFileEntry.FileKey;
                if (!newKey.Equals(oldKey))
                {
                    recoveryFilesManager.ReplaceKey(oldKey, newKey);
                    cloudDataManager.Remove(oldKey);
                }

                SaveSucceeded(newFileEntry, filePath, contentType);

                logger.LogInfo($"SaveAsCore oldFilePath: {CurrentFile.FilePath} newFilePath: {filePath} newFileType: {fileType} extension: {saveExtension}");

                IsOpenedAsNew = false;
                IsOpenSharedLink = false;
            }
            catch
            {
                LastSaveSuccessful = false;
                throw;
            }
        }

        /// <summary>
        /// Zips TempDir into the first usable package name, trying up to eleven names, and
        /// registers the zip with the crash reporter. Every failure goes to telemetry with logs
        /// attached and is not rethrown.
        /// </summary>
        private async Task RegisterRecoveryDataPackageInCrashReporter()
        {
            const int maxPackageIndex = 10;
            const int errorFileExistsHResult = -2147024816;

            try
            {
                string recoveryZipPath = null;

                await Task.Run(() =>
                {
                    for (int index = 0; index <= maxPackageIndex; index++)
                    {
                        // Index 0 gives TempDir plus ".zip"; index 3 gives TempDir plus ".3.zip".
                        string zipPath = index == 0 ? TempDir + ".zip" : $"{TempDir}.{index}.zip";

                        if (fileSystem.FileExists(zipPath))
                        {
                            try
                            {
                                // An old package is deleted before reuse; if it cannot be deleted
                                // or is still present afterwards, the next index is tried.
                                fileSystem.FileDelete(zipPath);
                            }
                            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                            {
                                continue;
                            }

                            if (fileSystem.FileExists(zipPath))
                                continue;
                        }

                        try
                        {
                            ZipFile.CreateFromDirectory(TempDir, zipPath);
                            recoveryZipPath = zipPath;
                        }
                        catch (IOException e) when (e.HResult == errorFileExistsHResult)
                        {
                            continue;
                        }

                        return;
                    }

                    // Reached only when all eleven names were unusable; the outer catch reports
                    // it.
                    throw new IOException($"Failed to create recovery data package. Last checked path: {TempDir}.{maxPackageIndex}.zip");
                });

                ErrorReporting.RegisterFile(recoveryZipPath, "Recovery data", 7);
            }
            catch (Exception ex)
            {
                using (telemetry.WithScope(scope => Utils.Logger.MSLog.AttachLogsToTelemetryScope(scope)))
                {
                    telemetry.SendException(ex, false);
                }
            }
        }

        /// <summary>
        /// Registers with the crash reporter the log files of the process that last held this key;
        /// failures go to telemetry.
        /// </summary>
        private void RegisterOldLogs(FileEntry fileEntry)
        {
            try
            {
                foreach (var logFile in Utils.Logger.MSLog.GetLogsForProcessId(recoveryFilesManager.GetProcessId(fileEntry.FileKey)))
                    ErrorReporting.RegisterFile(logFile, "Old log file", 3);
            }
            catch (Exception ex)
            {
                telemetry.SendException(ex, false);
            }
        }

        /// <summary>
        /// Loads a recovered document. The file, path and type are set before the subclass runs,
        /// with _recovering set so that a close meanwhile keeps the entry. Cancellation keeps the
        /// entry as Modified and leaves the document empty without throwing; other failures remove
        /// the entry and rethrow.
        /// </summary>
        private async Task RecoverFileEntryCore(FileEntry fileEntry, string localFilePath)
        {
            ThrowIfDisposed();

            IsEmpty = false;
            CurrentFile = fileEntry;
            this.localFilePath = localFilePath;
            werFile.Register(localFilePath);

            // The stored type is preferred; without one, the extension of the file name is used.
            RealContentType = recoveryFilesManager.GetRealContentType(CurrentFile.FileKey);
            if (RealContentType == null)
                RealContentType = Path.GetExtension(CurrentFile.FileName);

            RegisterOldLogs(fileEntry);

            _recovering = true;
            try
            {
                await RegisterRecoveryDataPackageInCrashReporter();
                await RecoverAsync(localFilePath, TempDir);

                recoveryFilesManager.ChangeState(CurrentFile.FileKey, FileState.Modified);
                CommandManager.InvalidateRequerySuggested();
                IsOpenedAsNew = false;

                // Recovered new documents count as created in this session.
                if (CurrentFile.FileKey is NewFileKey)
                    IsCreatedInThisSession = true;

                RaiseDocumentOpenedForRecoveredOrTemplateDocument();
            }
            catch (OperationCanceledException)
            {
                recoveryFilesManager.ChangeState(CurrentFile.FileKey, FileState.Modified);
                IsEmpty = true;
            }
            catch
            {
                recoveryFilesManager.Remove(CurrentFile.FileKey);
                IsEmpty = true;
                throw;
            }
            finally
            {
                _recovering = false;
            }
        }

        /// <summary>
        /// Checks that the file exists and takes the lock before changing any state, then sets the
        /// current file, lets the subclass open it, records the type and recovery state, and
        /// installs collaboration. Any failure stops the given collaboration, marks the document
        /// empty and rethrows.
        /// </summary>
        private async Task OpenFileEntryCore(FileEntry fileEntry, string localFilePath, bool shouldLock, ICollaborationViewModel collab)
        {
            ThrowIfDisposed();

            if (!fileSystem.FileExists(localFilePath))
                throw new FileNotFoundException("Local file not found.", localFilePath);

            if (IsLockSupported && shouldLock)
                AcquireFileLock(localFilePath);

            IsEmpty = false;
            CurrentFile = fileEntry;
            this.localFilePath = localFilePath;
            werFile.Register(localFilePath);

            try
            {
                var collabModelVersion = GetCollaborationVersion(collab, MaxCollabModelVersion);

                if (recentDocPositions == null)
                    recentDocPositions = new RecentDocumentPositionsService(logger, applicationSettingsRepository);

                // The collaboration overload resolves its model version and reaches the subclass
                // open hook.
                var realFileType = await OpenAsync(localFilePath, TempDir, collab);

                logger.LogInfo($"OpenFileEntryCore filePath: {fileEntry.FilePath} fileName: {fileEntry.FileName} realFileType: {realFileType} hasCollaboration: {collab != null} collabModelVersion: {collabModelVersion}");

                SetRealFileType(realFileType);

                // The subclass may already have marked the document modified while opening, and
                // the recovery state follows that.
                if (IsModified)
                    recoveryFilesManager.ChangeState(CurrentFile.FileKey, ModifiedFileState());
                else
                    recoveryFilesManager.ChangeState(CurrentFile.FileKey, FileState.Recovered);

                CommandManager.InvalidateRequerySuggested();
                IsOpenedAsNew = false;

                // Installed after the subclass open, so protection detected while opening can
                // switch collaboration off.
                await SetCollaboration(collab);

                RecordFileOpenedSignal(CurrentFile.FileKey is LocalFileKey ? localFilePath : null);
                RaiseDocumentOpened(new DocumentOpenedEventArgs { IsOpenedAsNew = IsOpenedAsNew });
            }
            catch
            {
                await (collab?.Stop(this) ?? Task.CompletedTask);
                IsEmpty = true;
                throw;
            }
        }

        private void RegisterForDocumentRecovery()
        {
            try
            {
                _applicationRestartRegister.Register();
            }
            catch (ApplicationRestartException ex)
            {
                QuareFen.Logging.Log.WriteError(nameof(IApplicationRestartRegister), $"Error in {nameof(RegisterForDocumentRecovery)}. {ex.Message}");
            }
        }

        internal void UnregisterDocumentRecovery()
        {
            try
            {
                _applicationRestartRegister.Unregister();
            }
            catch (ApplicationUnregisterException ex)
            {
                QuareFen.Logging.Log.WriteError(nameof(IApplicationRestartRegister), $"Error in {nameof(UnregisterDocumentRecovery)}. {ex.Message}");
            }
        }

        /// <summary>
        /// Checks every process that holds a newest version of the same cloud file. A version with
        /// unsaved changes shows a message and stops the loop with false; for any other, a modal
        /// window waits, and the result stays true only if each such process has exited. For
        /// example, one exited process and one still running give false.
        /// </summary>
        private bool CanRestore(CloudFileKey currentFile)
        {
            bool canRestore = true;

            foreach (var (fileKey, process) in recoveryFilesManager.GetLatestOpenedFileVersionProcesses(currentFile.FileId.Account, currentFile.FileId.FileKey))
            {
                if (process == null)
                    continue;

                var state = recoveryFilesManager.GetState(fileKey);
                if (state == FileState.Modified || state == FileState.Locked)
                {
                    GaldeTix.Show(SharedStrings.WaitingCurrentChangedVersionToClose, SharedStrings.AnotherDriveFileVersionFoundTitle, GaldeTixButton.OK, GaldeTixImage.Asterisk, null);
                    canRestore = false;
                    break;
                }

                var window = new CloseLatestFileProcessWindow();
                var viewModel = new CloseLatestFileProcessViewModel(Application.Current.Dispatcher, process);
                window.DataContext = viewModel;
                window.ShowDialog();

                canRestore &= viewModel.IsProcessExited;
            }

            return canRestore;
        }

        /// <summary>
        /// Always stops the current collaboration first, then installs none, a disabled model for
        /// protected or unsupported files, or the given one, and starts it. A start failure other
        /// than cancellation installs and starts a disabled model that shows the error.
        /// </summary>
        private async Task SetCollaboration(ICollaborationViewModel collab)
        {
            await StopCollaboration();

            if (collab == null)
            {
                Collaboration = collaborationManager.CreateNoCollaborationViewModel();
                logger.LogInfo("No collaboration on this file");
            }
            else if (HasProtection && collab.IsSyncEnabled)
            {
                await collab.Stop(this);
                Collaboration = collaborationManager.CreateCollaborationDisabledViewModel(new CollaborationDisabledForProtectedFileException());
                logger.LogInfo("Collaboration is disabled for protected file");
            }
            else if (!SupportsCollaborationForFileType(out var errorMessageId) && collab.IsSyncEnabled)
            {
                await collab.Stop(this);
                Collaboration = collaborationManager.CreateCollaborationDisabledViewModel(new CollaborationDisabledForUnsupportedFileException(errorMessageId));
                logger.LogInfo("Collaboration is disabled for unsupported file type");
            }
            else
            {
                Collaboration = collab;
            }

            Collaboration.UpdateFromCollaborationDocumentModel(this);

            try
            {
                await Collaboration.Start(this);
            }
            catch (OperationCanceledException)
            {
                logger.LogInfo("Collaboration start was cancelled.");
                throw;
            }
            catch (Exception ex)
            {
                var disabledViewModel = collaborationManager.CreateCollaborationDisabledViewModel(ex);
                Collaboration = disabledViewModel;
                await Collaboration.Start(this);
                disabledViewModel.ShowErrorForReason();
                logger.LogError($"Error when starting collaboration {ex.Message}");
            }
        }

        /// <summary>
        /// Opens the cloud folder in the browser using the mapped key of a local file or the key of
        /// a cloud file; other keys do nothing and any failure shows the generic error.
        /// </summary>
        private async void OpenInBrowserFolder()
        {
            try
            {
                switch (CurrentFile.FileKey)
                {
                    case LocalFileKey localKey:
                        await OpenInBrowser(localKey.MappedFile.FileKey);
                        break;
                    case CloudFileKey cloudKey:
                        await OpenInBrowser(cloudKey.FileId.FileKey);
                        break;
                }
            }
            catch (Exception)
            {
                dialogService.ShowGenericError();
            }
        }

        private async Task OpenInBrowser(string key)
        {
            var url = await webUrlBuilder.BuildBrowserDriveUrl(brivoViaService.User.Account, brivoViaService.User.Token, key, CancellationToken.None);
            await processStarter.OpenFileUsingAssociatedApplicationAsync(url);
        }

        /// <summary>
        /// Local files open their folder. Cloud files instead show a dialog chosen by whether the
        /// sync client is installed and paused; other keys do nothing.
        /// </summary>
        private async void OpenInFileExplorer()
        {
            try
            {
                var fileKey = CurrentFile.FileKey;

                if (fileKey is LocalFileKey localKey)
                {
                    var directory = Path.GetDirectoryName(localKey.FilePath);
                    await processStarter.OpenFileUsingAssociatedApplicationAsync(directory);
                    return;
                }

                if (fileKey is not CloudFileKey)
                    return;

                if (telreZoIntegration.IsTelreZoInstalled())
                {
                    var syncPaused = await telreZoIntegration.TryGetTelreZoIsPaused(CancellationToken.None);
                    if (syncPaused.IsSuccess && syncPaused.Response.SyncPaused)
                    {
                        var parameters = new OpenTelreZoDialogParameters(EldaNix.ApplicationName);
                        dialogService.ShowOpenTelreZoDialog(parameters);
                        return;
                    }

                    dialogService.ShowSetupTelreZoTipOfTheDayDialog();
                    return;
                }

                dialogService.ShowDownloadTelreZoTipOfTheDayDialog();
            }
            catch
            {
                dialogService.ShowGenericError();
            }
        }

        private void TrackLocationUsage()
        {
            CommonServiceLocator.GA4Analytics.TrackPageView("TitleBar/DocumentTitle");
        }

        private void RaiseDriveProperties()
        {
            RaisePropertyChanged(nameof(IsDriveFile));
            RaisePropertyChanged(nameof(SavedToTelreZo));
            RaisePropertyChanged(nameof(SavedToThisPC));
        }

        /// <summary>
        /// Runs the upload alongside a reload of the saved file and then enables collaboration on
        /// the uploaded revision. Without collaboration support the upload is only awaited; an
        /// unsupported type installs a disabled model first.
        /// </summary>
        private async Task<FileResult> ReloadAndEnableCollaboration(string filePath, Task<FileResult> uploadTask)
        {
            if (!collaborationManager.CollaborationSupported)
                return await uploadTask;

            if (!SupportsCollaborationForFileType(out var errorMessageId))
            {
                var disabledViewModel = collaborationManager.CreateCollaborationDisabledViewModel(new CollaborationDisabledForUnsupportedFileException(errorMessageId));
                logger.LogInfo("Collaboration cannot be enabled for unsupported file type");
                await SetCollaboration(disabledViewModel);
                return await uploadTask;
            }

            Task reloadTask = Task.CompletedTask;
            try
            {
                // Waits up to 1000 ms; an upload that finishes within that time is awaited here,
                // so its failure surfaces before collaboration is stopped.
                if (await Task.WhenAny(uploadTask, Task.Delay(1000)) == uploadTask)
                    await uploadTask;

                await StopCollaboration();

                // Protected files are not reloaded, and reloadTask stays completed.
                if (!HasProtection)
                    reloadTask = ReloadFile(filePath);

                var result = await uploadTask;
                await EnableCollaboration(reloadTask, result);
                return result;
            }
            catch
            {
                // On a failure the running reload is awaited before rethrowing, so it does not go
                // on after the caller has moved on.
                if (reloadTask != null)
                    await reloadTask;
                throw;
            }
        }

        /// <summary>
        /// Asks the server for a session at the uploaded head revision and waits for the reload. A
        /// matching revision gets a live collaboration; any other gets a disabled one. Every
        /// failure installs a disabled model and rethrows.
        /// </summary>
        private async Task EnableCollaboration(Task reloadTask, FileResult result)
        {
            try
            {
                var key = result.Key;
                var headRevision = result.HeadRevision;
                var user = brivoViaService.User;
                var fileId = new FileId
                {
                    Account = user.Account,
                    Key = key
                };

                var revisionAndSession = await brivoViaService.Api.UrlRevisionAndSession(user.Account, user.Token, fileId, headRevision, CancellationToken.None, MaxCollabModelVersion, CollaborationMode);

                await reloadTask;

                ICollaborationViewModel collab;
                if (revisionAndSession.Revision == headRevision)
                {
                    collab = collaborationManager.CreateCollaborationForFile(key, fileId.Account, user.Account, null, default);
                    collab.RevisionId = headRevision;
                    collab.SessionId = revisionAndSession.Session;
                    collab.CollabModelVersion = revisionAndSession.CollabModelVersion;
                    logger.LogInfo($"Enabled collaboration for file id: {fileId.Key} with revision: {collab.RevisionId} and session: {collab.SessionId} and modelVersion: {collab.CollabModelVersion}");
                }
                else
                {
                    collab = collaborationManager.CreateCollaborationDisabledViewModel(new CollaborationStartedOnDifferentRevisionException());
                    logger.LogError($"Failed to enable collaboration for file id: {fileId.Key} because of different revision");
                }

                await SetCollaboration(collab);
            }
            catch (Exception ex)
            {
                var disabledViewModel = collaborationManager.CreateCollaborationDisabledViewModel(ex);
                await SetCollaboration(disabledViewModel);
                throw;
            }
        }

        /// <summary>
        /// Keeps the mapping when there is none or when the sync client reports the same account
        /// and key for the path; a lookup failure or a different id resets it.
        /// </summary>
        private async Task<bool> ShouldResetDriveMapping(LocalFileKey key, CancellationToken cancellationToken)
        {
            var syncedFile = await telreZoIntegration.TryGetSyncedFileByPath(brivoViaService.User.Account, key.FilePath, cancellationToken);

            if (key.MappedFile == null ||
                (syncedFile.IsSuccess && key.MappedFile.Account == syncedFile.Response.Account && key.MappedFile.FileKey == syncedFile.Response.Key))
                return false;

            return true;
        }

        /// <summary>
        /// Opens the template content under a fresh NewFileKey, so the document behaves as new and
        /// its first save asks for a location; a failure removes that key and leaves the document
        /// empty.
        /// </summary>
        private async Task OpenTemplateFile(string filePath, NewFileKey newFileKey)
        {
            var fileEntry = FileEntryFactory.CreateNewFileEntry(newFileKey);

            IsEmpty = false;
            CurrentFile = fileEntry;
            localFilePath = filePath;
            werFile.Register(localFilePath);

            try
            {
                SetRealFileType(await OpenTemplateAsync(localFilePath, TempDir));
            }
            catch
            {
                if (CurrentFile != null)
                    recoveryFilesManager.Remove(CurrentFile.FileKey);
                IsEmpty = true;
                throw;
            }

            IsOpenedAsNew = true;
            IsCreatedInThisSession = true;
            recoveryFilesManager.ChangeState(CurrentFile.FileKey, FileState.Recovered);
            CommandManager.InvalidateRequerySuggested();
            RaiseDocumentOpenedForRecoveredOrTemplateDocument();
        }

        private void RaiseDocumentOpenedForRecoveredOrTemplateDocument()
        {
            if (RaiseDocumentOpenedForRecoveredOrTemplateDocuments)
                RaiseDocumentOpened(new DocumentOpenedEventArgs { IsOpenedAsNew = IsOpenedAsNew });
        }

        /// <summary>
        /// Creates an empty document with no local path, taking its type from the extension of the
        /// key's file name, and builds it in the key's temp directory; authors load only after
        /// success.
        /// </summary>
        private async Task OpenNewFile(NewFileKey newFileKey)
        {
            CurrentFile = FileEntryFactory.CreateNewFileEntry(newFileKey);
            localFilePath = string.Empty;
            RealContentType = Path.GetExtension(newFileKey.FileName);

            var tempDirectory = recoveryFilesManager.GetTempDirectory(CurrentFile.FileKey);
            try
            {
                await New(tempDirectory);
                recoveryFilesManager.ChangeState(CurrentFile.FileKey, FileState.Recovered);
                CommandManager.InvalidateRequerySuggested();
            }
            catch
            {
                recoveryFilesManager.Remove(CurrentFile.FileKey);
                IsEmpty = true;
                throw;
            }

            IsOpenedAsNew = true;
            IsCreatedInThisSession = true;
            await Authors.InitialLoad();
        }

        #endregion Private methods

        #region IDisposable Support

        /// <summary>
        /// Standard dispose pattern; SuppressFinalize skips finalization once cleanup has run.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable Support
    }
}
