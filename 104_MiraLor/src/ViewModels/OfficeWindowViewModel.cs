/*
 * Abstract window view model that owns the current document view model and turns window-level
 * commands into calls on it. These cover local open with file locking and recovery registration,
 * saves to disk or to the cloud drive through a fresh FileSyncer, sharing by e-mail, zip or PDF,
 * and copies handed to outside services. The Document setter moves its event subscriptions and the
 * read-only and created-in-session flags to whichever document is current, while subclasses supply
 * formats, extensions and the concrete document view model. Sign-in, mode, theme, update-channel,
 * session-end and shared-settings events are subscribed in the constructor and released in
 * Dispose(bool). Collaboration starts with a no-op manager until a subclass calls
 * EnableSupportForCollaboration.
 */
using CommonServiceLocator;

using QuareFen;
using QuareFen.Configuration;
using QuareFen.Configuration.Installer;
using QuareFen.Constants.AppInfo;
using QuareFen.Core;
using QuareFen.Core.AppService;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Extensions;
using QuareFen.Feedback;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Logging;
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.DeviceIdentification;
using QuareFen.BrivoVia.InAppEvents;
using QuareFen.Presentation.RecentFiles;
using QuareFen.Telemetry;
using QuareFen.Windows;
using QuareFen.Windows.ApplicationRestart;
using IApplicationRestartRegister = QuareFen.Windows.ApplicationRestart.IApplicationRestartRegister;
using QuareFen.Platform;
using QuareFen.Windows.Registries;
using QuareFen.Windows.SessionManagement;
using QuareFen.Wpf;
using QuareFen.Wpf.Controls.Popups;
using QuareFen.Wpf.Controls.Popups.Helpers;
using QuareFen.Wpf.Themes;
using QuareFen.Wpf.Windows;

using MiraLor.Account;
using MiraLor.ApplicationRestart;
using MiraLor.AppMode;
using MiraLor.AutoUpdate;
using MiraLor.Banderols.UI;
using MiraLor.Banderols.UI.ReadOnlyModeBanderol;
using MiraLor.Banderols.UI.SingleSignBanderols;
using MiraLor.Cloud;
using MiraLor.Cloud.DataStorage;
using MiraLor.Controls;
using MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;
using MiraLor.Controls.Dialogs.Payment;
using MiraLor.Controls.Dialogs.Payment.Debug;
using MiraLor.Controls.Dialogs.Winback;
using MiraLor.Controls.SurveyDuringUsage;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.DialogServices.Results;
using MiraLor.Exceptions;
using MiraLor.FileDialogs;
using MiraLor.FileSavers;
using MiraLor.FileSavers.Exeptions;
using MiraLor.FileSystemIO;
using MiraLor.FileSystemInteractions;
using MiraLor.FileSystemInteractions.Extensions;
using MiraLor.FileSystemInteractions.XmlSerialization;
using MiraLor.HappyFlow;
using MiraLor.Installations;
using MiraLor.InstanceRunner;
using MiraLor.LockedFeatures;
using MiraLor.BrivoVia;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.OfficeSuiteUrl;
using MiraLor.PubSubEvents;
using MiraLor.RateService;
using MiraLor.RecentFiles;
using MiraLor.RecentFiles.RecentFileStorages.LocalStorage;
using MiraLor.Referral;
using MiraLor.ResourceManagement;
using MiraLor.Settings;
using MiraLor.TagManager.Providers;
using MiraLor.TagManager.Providers.AppLinks;
using MiraLor.TagManager.Providers.Collaboration;
using MiraLor.TagManager.Providers.RateUs;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.Utils.EmailAttachment;
using MiraLor.UserProductResearchService;
using MiraLor.UserProductResearchService.UserProductResearchSettingsProvider;
using MiraLor.ViewModels.AppSwitcher;
using MiraLor.ViewModels.Collaboration;

using OfficeSuite;
using OfficeSuite.DependencyInjection;
using OfficeSuite.BrivoVia;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using FileId = OfficeSuite.BrivoVia.Data.FileId;
using OfficeSuite.BrivoVia.Exceptions;
using ServerCodeErrorException = MiraLor.BrivoVia.Errors.ServerCodeErrorException;
using OfficeSuite.BrivoVia.FileTransfer;
using OfficeSuite.Settings;
using OfficeSuite.TagManager.ViewMode;

using PDFEditorApp.ViewModels;

using Prism.Commands;
using Prism.Mvvm;


using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using CommunityToolkit.Mvvm.Messaging;

using Application = System.Windows.Application;

namespace MiraLor.ViewModels
{
    /// <summary>
    /// Raises RequestShowFileMenu to meet IFileMenuRequestSource and undoes the constructor's
    /// subscriptions in Dispose. The internal save, share and recover methods dereference Document
    /// without a null check, so a document must be set before they are called.
    /// </summary>
    public abstract class OfficeWindowViewModel : BindableBase, IDisposable, IFileMenuRequestSource
    {
        /// <summary>
        /// Backing field of Document; it is protected, so a subclass that writes it directly skips
        /// the setter's event rewiring, application-mode updates and change notifications.
        /// </summary>
        protected OfficeDocumentViewModel documentViewModel;
        private readonly IMessenger messenger;
        private readonly IDispatcher mainDispatcher;
        private readonly IApplicationMode applicationModeService;
        private readonly ITelreZoIntegration telreZoIntegration;
        private readonly IBrivoViaService brivoViaService;
        private readonly IRecoveryFilesManager recoveryFilesManager;
        private readonly ICloudDataManager cloudDataManager;
        private readonly IFileSystem fileSystem;

        protected readonly ILogger logger;

        private readonly IAutoSaveConfigurationProvider autoSaveConfigProvider;
        private readonly ITelemetry telemetry;
        protected readonly DelegateCommand<object> openPrintDialogCommand;
        private readonly IDialogsService dialogService;
        private readonly IRateUsConfigurationProvider rateUsConfigProvider;
        private readonly IPopupSettingsService infoPopupSettingsService;
        private readonly IUpdateChannelStore updateChannelStore;
        private readonly ISharedSettingsRepository settingsRepository;
        private readonly IAbandonedCartActivator cartActivator;
        private readonly IWinbackActivator winbackActivator;
        private readonly IPromoPlansActivator promoPlansActivator;
        private readonly ISurveyDuringUsageSettingsProvider surveySettingsProvider;
        private readonly ISurveyDuringUsageDisplayManager surveyDisplayManager;
        private readonly IGA4Analytics gA4Analytics;
        private readonly Func<IProfileImages> profileImages;
        private readonly Func<IRateProductService> productRatingServiceFactory;
        private readonly IUserResearchService userResearchService;
        private readonly IEngagementDialogsSessionState engagementDialogsSessionState;
        private readonly BrivoViaAppInfo appInfo;
        private readonly IInstallDataRegistries installRegistries;
        private readonly IOfficeSuiteUrlBuilder urlBuilder;
        private readonly InstallationChecker installationChecker;
        private readonly IDeviceIdService deviceIdService;
        private readonly Func<IRecentFoldersStorage> recentFoldersStorageFactory;
        private readonly IFunctionalitySupport functionalitySupport;
        private readonly IFeedbackUploadCoordinator feedbackUploads;
        private readonly FeedbackFileSweeper feedbackSweeper;
        private readonly IFileFirstOpenEventSender fileFirstOpenEventSender;
        private readonly IOfficeSuiteAppsLinksConfigProvider officeSuiteAppsLinks;
        private readonly IApplicationRestartRegister applicationRestartRegister;
        private readonly ISessionEndTracker sessionEndTracker;
        private readonly Func<IDataShareService> dataShareService;
        /// <summary>
        /// Holds the handles returned by SubscribeForNotifications; Dispose(bool) disposes each one
        /// to stop the shared-settings callbacks.
        /// </summary>
        private readonly List<IDisposable> settingsSubscriptions = new List<IDisposable>();
        private readonly Func<IApplicationThemeSelector> applicationThemeSelectorFactory;
        /// <summary>
        /// Created on the first read of ThemeSelector from applicationThemeSelectorFactory and
        /// reused afterwards.
        /// </summary>
        private IApplicationThemeSelector applicationThemeSelector;
        private readonly Func<IAppSwitcher> appSwitcherFactory;
        /// <summary>
        /// Created on the first read of AppSwitcher from appSwitcherFactory and reused afterwards.
        /// </summary>
        private IAppSwitcher appSwitcher;
        protected IHttpFileTransfer fileTransfer;
        private readonly Func<CelloReferralViewModel> celloReferralFactory;
        /// <summary>
        /// Filled on the first read of CelloReferral; a null factory leaves it null, and the
        /// factory is tried again on the next read.
        /// </summary>
        private CelloReferralViewModel celloReferral;
        private ICollaborationManager collaborationManager;
        /// <summary>
        /// Backing field of SurveyViewModel; ShowSurveyDuringUsageIfNeeded replaces it only when
        /// the display manager says a survey is due.
        /// </summary>
        private SurveyDuringUsageViewModel surveyViewModel;

        /// <summary>
        /// Command parameter for print requests from the title bar; OpenPrintDialog compares its
        /// source argument with this value to decide whether to track a page view.
        /// </summary>
        public const string PrintSourceTitleBar = "TitleBar";

        public event EventHandler DocumentChanged;

        public event EventHandler<QuareFen.Wpf.DocumentOpenedEventArgs> DocumentOpened;

        /// <summary>
        /// The string argument is a file-menu item id; OpenTemplates passes "New".
        /// </summary>
        public event Action<string> RequestShowBackStage;
        public event Action RequestCloseBackStage;

        public event Action RequestShowFileMenu;

        public RecentFilesViewModel RecentFilesViewModel { get; }
        public IApplicationModeViewModel ApplicationMode { get; }
        public HappyFlow.IHappyFlowProcessor HappyFlowProcessor { get; }

        public bool HasDocument => Document != null;

        /// <summary>
        /// Falls back to an empty string rather than null when no document is set, as DocumentTitle
        /// does.
        /// </summary>
        public string RestartCommandLine => Document?.RestartCommandLine ?? string.Empty;

        public string DocumentTitle => Document?.Title ?? string.Empty;

        /// <summary>
        /// True for drive files and for documents whose current key is a SharedLinkKey; false when
        /// no document is set.
        /// </summary>
        public bool IsTelreZoDocument => Document?.IsDriveFile == true || (Document?.CurrentFileKey as SharedLinkKey != null);

        public bool IsDocumentModified => Document?.IsModified ?? false;

        /// <summary>
        /// Unlike DocumentTitle, this yields null when there is no document or no current file.
        /// </summary>
        public string DocumentName => Document?.CurrentFile?.FileName;

        /// <summary>
        /// Produces a file copy of the active document in targetFolder and returns its FileInfo, or
        /// null when no document is set, the folder is empty or a running save does not end in
        /// time. An unmodified document with an existing file on disk is copied byte for byte. Any
        /// other document is written through SaveCopyForExternalService without validation.
        /// </summary>
        public virtual async Task<FileInfo> CreateDocumentCopyAsync(string targetFolder, CancellationToken token)
        {
            OfficeDocumentViewModel activeDocument = Document;
            if (activeDocument == null || string.IsNullOrEmpty(targetFolder))
            {
                return null;
            }

            // Throws OperationCanceledException for a token that is already cancelled, before any
            // folder or file is touched.
            token.ThrowIfCancellationRequested();
            // Creates the target folder and any missing parents; an existing folder is left as it
            // is.
            Directory.CreateDirectory(targetFolder);

            // Copying while IsSaving is set could pick up a half-written file, so the method waits
            // first and gives up with null after a timeout or cancellation.
            if (!await WaitForSaveToFinish(activeDocument, token).ConfigureAwait(true))
            {
                return null;
            }

            /* With checks in place above, the document is not in edit mode and file to save is known , there is no need to save */
            string name = string.IsNullOrEmpty(activeDocument.CurrentFile?.FileName) ? DefaultCopyName : Path.GetFileNameWithoutExtension(activeDocument.CurrentFile.FileName);
            // Example: an unmodified document at C:\docs\Report.docx copied to folder T gives
            // T\Report.docx, overwriting any file of that name. A modified document, or one whose
            // path is missing on disk, falls through to the save path below.
            if (!activeDocument.IsModified && activeDocument.HasCurrentFile && !string.IsNullOrEmpty(activeDocument.CurrentFile.FilePath) && File.Exists(activeDocument.CurrentFile.FilePath))
            {
                FileInfo copy = new FileInfo(Path.Combine(targetFolder, name + Path.GetExtension(activeDocument.CurrentFile.FilePath)));
                File.Copy(activeDocument.CurrentFile.FilePath, copy.FullName, overwrite: true);
                // FileInfo caches file attributes from its creation, which happened before the
                // copy existed; Refresh makes Length and Exists describe the copied file.
                copy.Refresh();
                return copy;
            }

            // The copy's name is the base name followed directly by DefaultContentType, or
            // "document" when there is no file name.
            return await activeDocument.SaveCopyForExternalService(() => new FileInfo(Path.Combine(targetFolder, name + activeDocument.DefaultContentType)), validateFile: false).ConfigureAwait(true);
        }

        /// <summary>
        /// Base name used for the copy when the document has no current file name.
        /// </summary>
        private const string DefaultCopyName = "document";

        /// <summary>
        /// Upper bound on how long WaitForSaveToFinish waits for a running save before reporting
        /// failure.
        /// </summary>
        private static readonly TimeSpan SaveWait = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Returns true once the document is no longer saving. Returns false if SaveWait elapses or
        /// the caller's token is cancelled first, so cancellation here yields false rather than an
        /// exception.
        /// </summary>
        private static async Task<bool> WaitForSaveToFinish(OfficeDocumentViewModel document, CancellationToken token)
        {
            if (!document.IsSaving)
            {
                return true;
            }

            // Completed with true by the property-change handler or with false by the timeout or
            // cancellation callback; TrySetResult lets whichever comes first win and ignores the
            // rest.
            TaskCompletionSource<bool> finished = new TaskCompletionSource<bool>();

            // Reacts only to IsSaving notifications and checks the current value, so a
            // notification that leaves IsSaving true is ignored.
            void onDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == nameof(OfficeDocumentViewModel.IsSaving) && !document.IsSaving)
                {
                    finished.TrySetResult(true);
                }
            }

            // Subscribed before the wait starts, and removed in the finally so the document does
            // not keep this handler after the method returns.
            document.PropertyChanged += onDocumentPropertyChanged;

            try
            {
                // The timeout source and the caller's token are linked, so either one cancels the
                // wait. Disposing the registration on exit stops a late timeout from touching the
                // completion source.
                using (CancellationTokenSource giveUp = new CancellationTokenSource(SaveWait))
                using (CancellationTokenSource stop = CancellationTokenSource.CreateLinkedTokenSource(token, giveUp.Token))
                using (stop.Token.Register(() => finished.TrySetResult(false)))
                {
                    // Reads IsSaving again after subscribing: a save that ended between the first
                    // check and the subscription raises no further event and would otherwise wait
                    // the full timeout. ConfigureAwait(true) keeps the continuation on the
                    // captured context, where the caller goes on reading the document view model.
                    return document.IsSaving == false || await finished.Task.ConfigureAwait(true);
                }
            }
            finally
            {
                document.PropertyChanged -= onDocumentPropertyChanged;
            }
        }

        /// <summary>
        /// False when no feedback upload coordinator was supplied.
        /// </summary>
        public bool IsFeedbackOnItsWay => feedbackUploads?.IsSending ?? false;

        /// <summary>
        /// Swapping the document moves the PropertyChanged and DocumentOpened subscriptions from
        /// the old instance to the new one, raises every wrapper property derived from Document and
        /// pushes the new document's flags into the application mode service.
        /// </summary>
        public virtual OfficeDocumentViewModel Document
        {
            get => documentViewModel;
            set
            {
                // Assigning the same instance again does nothing, so it neither unsubscribes nor
                // raises events.
                if (ReferenceEquals(documentViewModel, value))
                {
                    return;
                }

                // The old document is detached before the field changes; otherwise its later
                // property changes would still be forwarded as if it were current.
                UnsubscribeEvents(documentViewModel);

                if (SetProperty(ref documentViewModel, value))
                {
                    OnDocumentChanged(EventArgs.Empty);
                    RaisePropertyChanged(nameof(HasDocument));
                    RaisePropertyChanged(nameof(HasDocumentAndNotBusy));
                    RaisePropertyChanged(nameof(RestartCommandLine));
                    RaisePropertyChanged(nameof(DocumentTitle));
                    RaisePropertyChanged(nameof(IsTelreZoDocument));
                    RaisePropertyChanged(nameof(IsDocumentModified));

                    // Setting Document to null detaches the old document but leaves the
                    // application mode service holding the last document's read-only and session
                    // flags.
                    if (documentViewModel != null)
                    {
                        applicationModeService.UpdateDocumentIsReadOnly(documentViewModel.IsReadOnly);
                        applicationModeService.UpdateIsDocumentCreatedInThisSession(documentViewModel.IsCreatedInThisSession);
                        SubscribeEvents(documentViewModel);
                    }
                }
            }
        }

        /// <summary>
        /// Read from the themes manager on each access; no change notification is raised here when
        /// the theme changes.
        /// </summary>
        public ApplicationTheme Theme => themeManager.ApplicationTheme;

        /// <summary>
        /// Recomputed on each read. Settings, config-provider and application-mode handlers raise a
        /// notification so bindings read it again.
        /// </summary>
        public bool IsRateEnabled => GetIsRateEnabled();

        /// <summary>
        /// Re-evaluated by the user research service on each read; the research settings and
        /// service handlers raise its notification.
        /// </summary>
        public bool IsUserResearchEnabled => userResearchService.ShouldDoUserResearch();

        public SurveyDuringUsageViewModel SurveyViewModel
        {
            get => surveyViewModel;
            private set => SetProperty(ref surveyViewModel, value);
        }

        public HelpCenterViewModel HelpCenterViewModel { get; }

        public bool ShowBetaChannelNotification => GetShowBetaChannelNotification();

        public IFunctionalitySupport FunctionalitySupport => functionalitySupport;

        /// <summary>
        /// Builds the selector from its factory on first access and caches it.
        /// </summary>
        public IApplicationThemeSelector ThemeSelector => applicationThemeSelector ?? (applicationThemeSelector = applicationThemeSelectorFactory());

        /// <summary>
        /// Builds the app switcher from its factory on first access and caches it.
        /// </summary>
        public IAppSwitcher AppSwitcher => appSwitcher ?? (appSwitcher = appSwitcherFactory());

        public CelloReferralViewModel CelloReferral => celloReferral ??= celloReferralFactory?.Invoke();

        /// <summary>
        /// Each read returns a new command instance, so two bindings to it hold different objects.
        /// </summary>
        public ICommand OpenFinishPurchaseCommand => new DelegateCommand<string>(OpenFinishPurchase);

        public ICommand TestGlobalExceptionHandlerCommand => new DelegateCommand(TestGlobalExceptionHandler);

        public ICommand CopyShareableLinkCommand { get; }

        public bool ShowExpandedMobilePromo
        {
            get => showExpandedMobilePromo;
            set => SetProperty(ref showExpandedMobilePromo, value);
        }
        public ICommand ClosePromoCommand { get; }


        public ICommand ChangeThemeCommand { get; }

        public ICommand AutoSaveCommand { get; }


        public ICollaborationManager CollaborationManager => collaborationManager;

        public ICommand ImportFromPdfCommand { get; }

        public ICommand SignAsPdfCommand { get; }

        public ICommand OpenTemplatesCommand { get; }

        public ICommand OpenInfoDialogCommand { get; }

        public ICommand OpenSettingsDialogCommand { get; }

        public virtual bool SupportsCompress => false;

        public virtual bool IsEnabledCompress => false;

        public virtual bool SupportsExportToPDF => true;

        public IBanderolsViewModel BanderolsViewModel { get; private set; }

        /// <summary>
        /// Delegates to whichever collaboration manager is current. The notification is raised when
        /// EnableSupportForCollaboration swaps managers and when the manager reports a support
        /// change.
        /// </summary>
        public bool AutoSaveSupported => collaborationManager.CollaborationSupported;

        /// <summary>
        /// HasDocumentAndNotBusy depends on this flag, so its notification is raised only when the
        /// value actually changes.
        /// </summary>
        public bool IsBusy
        {
            get => isBusy;
            set
            {
                if (SetProperty(ref isBusy, value))
                {
                    RaisePropertyChanged(nameof(HasDocumentAndNotBusy));
                }
            }
        }

        /// <summary>
        /// Set by the share methods for the duration of one share; their guards use it to reject a
        /// second share while one is running.
        /// </summary>
        public bool IsSharingDocument
        {
            get => isSharingDocument;
            private set => SetProperty(ref isSharingDocument, value);
        }

        public bool StartupFinished
        {
            get => startupFinished;
            set => SetProperty(ref startupFinished, value);
        }
        /// <summary>
        /// Derived value with no backing field; the Document and IsBusy setters raise its
        /// notification.
        /// </summary>
        public bool HasDocumentAndNotBusy => HasDocument && !IsBusy;

        public ICommand OpenPrintDialogCommand => openPrintDialogCommand;

        public AvatarViewModel UserProfileViewModel { get; }

        public ICommand OpenSignInToEditDialogCommand { get; }

        public ICommand LoadRecentFilesCommand { get; }

        public ICommand OpenFileMenuCommand { get; }

        public MiraLor.BrivoVia.UserInfo CurrentUser { get; }

        public virtual string CloseButtonTooltip => QuareFen.Localization.Resources.SharedStrings.ttClose;

        /// <summary>
        /// Takes the dependency bundle from the service locator and sets its CollaborationManager
        /// to the manager current at this moment. A document created before
        /// EnableSupportForCollaboration therefore gets the no-op manager.
        /// </summary>
        public OfficeDocumentViewModel CreateDocumentViewModel()
        {
            DocumentViewModelDependencies documentViewModelDependencies = ServiceLocator.Current.GetInstance<DocumentViewModelDependencies>();
            documentViewModelDependencies.CollaborationManager = CollaborationManager;
            return CreateDocumentViewModel(documentViewModelDependencies);
        }

        /// <summary>
        /// Returns the patterns from the second pipe-separated segment of FileOpenExtensions.
        /// Example: "Documents|*.docx;*.doc|All|*.*" splits into four parts, and the second gives
        /// ["*.docx", "*.doc"]. A filter without a pipe gives an empty array.
        /// </summary>
        public string[] FileAppOpenExtensions()
        {
            string[] filterParts = FileOpenExtensions().Split('|');
            if (filterParts.Length < 2)
            {
                return Array.Empty<string>();
            }

            return filterParts[1].Split(';');
        }

        public string GetOriginalTemplateFileNameOrDefault()
        {
            return Document?.OriginalTemplateFileName;
        }

        /// <summary>
        /// Copies the services out of the parameter bundle, creates the commands, and subscribes to
        /// service and settings events. Every subscription made here has a matching removal in
        /// Dispose(bool).
        /// </summary>
        public OfficeWindowViewModel(IWindowViewModelParams parameters)
        {
            messenger = parameters.ToolkitMessenger;
            BanderolsViewModel = parameters.BanderolsViewModel;
            mainDispatcher = parameters.MainDispatcher;
            recoveryFilesManager = parameters.RecoveryFilesManager;
            fileSystem = parameters.FileSystem;
            autoSaveConfigProvider = parameters.AutoSaveConfigProvider;
            // Collaboration starts with the no-op manager; EnableSupportForCollaboration replaces
            // it and adds the support-changed subscription.
            collaborationManager = new NoCollaborationManager(parameters.CollaborationUI);
            rateUsConfigProvider = parameters.RateUsConfigProvider;
            UserProfileViewModel = parameters.UserProfileViewModel;
            cloudDataManager = parameters.CloudDataManager;
            telemetry = parameters.Telemetry;
            dialogService = parameters.DialogsService;
            telreZoIntegration = parameters.TelreZoIntegration;
            brivoViaService = parameters.BrivoViaService;
            infoPopupSettingsService = parameters.InfoPopupSettingsService;
            updateChannelStore = parameters.UpdateChannelStore;
            deploymentContext = parameters.DeploymentContext;
            surveySettingsProvider = parameters.SurveySettingsProvider;
            surveyDisplayManager = parameters.SurveyDisplayManager;
            gA4Analytics = parameters.GA4Analytics;
            profileImages = parameters.ProfileImages;
            productRatingServiceFactory = parameters.ProductRatingServiceFactory;
            userResearchService = parameters.UserResearchService;
            engagementDialogsSessionState = parameters.EngagementDialogsSessionState;
            HappyFlowProcessor = parameters.HappyFlowProcessor;
            feedbackUploads = parameters.FeedbackUploads;
            feedbackSweeper = parameters.FeedbackSweeper;
            // The first-open event sender is the only dependency checked here; a null value throws
            // ArgumentException naming parameters.
            fileFirstOpenEventSender = parameters.FileFirstOpenEventSender ?? throw new ArgumentException("The first file open event sender is required.", nameof(parameters));
            fileTransfer = parameters.FileTransfer;
            viewModeConfigProvider = parameters.ViewModeConfigProvider;
            officeSuiteAppsLinks = parameters.OfficeSuiteAppsLinks;
            ApplicationMode = parameters.ApplicationMode;
            applicationModeService = parameters.ApplicationModeService;
            // The user factory is invoked once, so CurrentUser keeps the instance returned at
            // construction.
            CurrentUser = parameters.CurrentUserFactory.Invoke();
            HelpCenterViewModel = parameters.HelpCenterViewModel;
            deviceIdService = parameters.DeviceIdService;
            recentFoldersStorageFactory = parameters.RecentFoldersStorageFactory;
            RecentFilesViewModel = parameters.RecentFilesViewModel;
            // Sign-in events can arrive off the UI thread; their handlers marshal work to
            // mainDispatcher.
            brivoViaService.SignedIn += BrivoViaServiceSignedIn;
            brivoViaService.SignedOut += BrivoViaServiceSignedOut;
            brivoViaService.SingleSignedIn += BrivoViaServiceSingleSignedIn;
            brivoViaService.SingleSignedOut += BrivoViaServiceSingleSignedOut;
            ApplicationMode.ModeChanged += ApplicationModeChanged;

            // ObservesProperty re-queries CanExecute when IsBusy or HasDocument raises
            // PropertyChanged, so the button state follows both without manual
            // RaiseCanExecuteChanged calls.
            CopyShareableLinkCommand = new DelegateCommand(CopyShareableLink, CanExecuteCopyShareableLink)
                                                 .ObservesProperty(() => IsBusy)
                                                 .ObservesProperty(() => HasDocument);

            ClosePromoCommand = new DelegateCommand(ClosePromo);

            ChangeThemeCommand = new DelegateCommand(ChangeTheme);
            logger = parameters.Logger;


            AutoSaveCommand = new DelegateCommand(AutoSave);

            OpenSignInToEditDialogCommand = new DelegateCommand<EventToCommandArgs>(OpenSignInToEditDialog);
            ImportFromPdfCommand = new DelegateCommand(ImportFromPdf);
            SignAsPdfCommand = new DelegateCommand(SignAsPdf, CanSignAsPdf).
                ObservesProperty(() => IsBusy).
                ObservesProperty(() => HasDocument);

            OpenTemplatesCommand = new DelegateCommand(OpenTemplates);
            OpenInfoDialogCommand = new DelegateCommand(OpenInfoDialog, CanExecuteOpenInfo).ObservesProperty(() => HasDocument);
            OpenSettingsDialogCommand = new DelegateCommand(OpenSettingsDialog);

            openPrintDialogCommand = new DelegateCommand<object>(OpenPrintDialog, CanExecuteOpenPrint).
                                               ObservesProperty(() => HasDocument).
                                               ObservesProperty(() => IsBusy);

            LoadRecentFilesCommand = new DelegateCommand(LoadRecentFiles);
            OpenFileMenuCommand = new DelegateCommand(OpenFileMenu);

            rateUsConfigProvider.Changed += RateUsConfigProvider_Changed;
            userResearchService.Changed += UserResearchService_Changed;

            updateChannelStore.UpdateChannelChanged += OnUpdateChannelSettingsChanged;

            settingsRepository = parameters.SettingsRepository;

            // Purchase, custom promotion and activation notifications are subscribed without a
            // synchronization context, and their handlers marshal to the application dispatcher
            // themselves.
            settingsSubscriptions.Add(settingsRepository.SubscribeForNotifications<IPurchaseNotificationSettings>(OnPurchaseNotificationSettingsChanged));
            // The rate and research handlers receive SynchronizationContext.Current, so their
            // callbacks are posted to the thread that built this view model.
            settingsSubscriptions.Add(settingsRepository.SubscribeForNotifications<IRateUsSettings>(RateUsSettings_PropertiesChanged, SynchronizationContext.Current));
            settingsSubscriptions.Add(settingsRepository.SubscribeForNotifications<IRateProductSettings>(RateUsSettings_PropertiesChanged, SynchronizationContext.Current));
            settingsSubscriptions.Add(settingsRepository.SubscribeForNotifications<IUserResearchSettings>(UserResearchSettings_PropertiesChanged, SynchronizationContext.Current));

            settingsSubscriptions.Add(settingsRepository.SubscribeForNotifications<ICustomPromotionNotificationSettings>(OnCustomPromoNotificationSettingsChanged));

            settingsSubscriptions.Add(settingsRepository.SubscribeForNotifications<IActivationProcessSettings>(OnActivationProcessSettingsChanged));

            cartActivator = parameters.CartActivator;
            winbackActivator = parameters.WinbackActivator;
            promoPlansActivator = parameters.PromoPlansActivator;

            appInfo = parameters.AppInfo;
            installRegistries = parameters.InstallRegistries;
            urlBuilder = parameters.UrlBuilder;
            // Builds its own installation checker over a new QuarefenRegistries; SignAsPdf uses it
            // to test for GalleTra.
            installationChecker = new InstallationChecker(new QuarefenRegistries());

            themeManager = parameters.ThemeManager;

            applicationRestartRegister = parameters.ApplicationRestartRegister;

            functionalitySupport = parameters.FunctionalitySupport;

            sessionEndTracker = parameters.SessionEndTracker;
            // Used by the session-end handler to register a restart when the session ends while
            // the document has unsaved changes.
            sessionEndTracker.EndSessionMessageReceived += SessionEndTracker_EndSessionMessageReceived;

            themeManager.ApplicationThemeApplied += ThemeManagerApplicationThemeApplied;
            themeManager.DocumentThemeApplied += ThemeManagerDocumentThemeApplied;

            dataShareService = parameters.DataShareService;

            applicationThemeSelectorFactory = parameters.ApplicationThemeSelector;

            appSwitcherFactory = parameters.AppSwitcher;

            celloReferralFactory = parameters.CelloReferral;
        }

        /// <summary>
        /// Refreshes the survey settings before asking whether to show a survey, so the decision
        /// uses current settings. When no survey is due, SurveyViewModel keeps its previous value.
        /// </summary>
        private void ShowSurveyDuringUsageIfNeeded()
        {
            surveyDisplayManager.UpdateSettings();

            // The survey type and string id from the display manager are passed into the new
            // survey view model together with the services it needs.
            if (surveyDisplayManager.ShouldShowSurvey(out string type, out string stringId))
            {
                SurveyViewModel = new SurveyDuringUsageViewModel(
                    surveySettingsProvider,
                    gA4Analytics,
                    brivoViaService,
                    logger,
                    type,
                    stringId,
                    urlBuilder,
                    appInfo,
                    installRegistries,
                    applicationModeService,
                    deviceIdService);
            }
        }

        /// <summary>
        /// Lower-cases the requested format and checks for an exact match among the formats
        /// IndexFileType derives from SaveExtensions. A null format throws NullReferenceException
        /// at ToLower.
        /// </summary>
        internal bool CanSaveFormat(string format)
        {
            format = format.ToLower();

            IEnumerable<string> nativeReadFormats = SaveExtensions();
            IEnumerable<string> saveFormats = IndexFileType.GetSupportedFormats(nativeReadFormats);

            return saveFormats.Any(e => e.Equals(format));
        }

        protected internal abstract string DriveRecentFilesApplicationName { get; }

        public abstract bool SupportsNew { get; }

        /// <summary>
        /// Open-dialog filter in description|patterns form; FileAppOpenExtensions reads its second
        /// segment.
        /// </summary>
        public abstract string FileOpenExtensions();

        /// <summary>
        /// Native save extensions; CanSaveFormat and, by default, CloudFileSaveExtensions are built
        /// on them.
        /// </summary>
        protected internal abstract IEnumerable<string> SaveExtensions();

        /// <summary>
        /// Builds a fresh syncer with the default AskUser deduplication and lets the document
        /// export into the given drive folder.
        /// </summary>
        internal async Task ExportDriveFile(string parentId, string fileName, string cloudPath,
                                                    object exportParameter)
        {
            FileSyncer fileSyncer = GetFileSyncer();
            await Document.ExportDriveFile(fileSyncer, parentId, fileName, cloudPath, exportParameter);
        }

        /// <summary>
        /// Recovery of a local file is handled entirely by the document.
        /// </summary>
        internal async Task RecoverLocalFile(string filePath, CancellationToken cancellationToken)
        {
            await Document.RecoverLocalFile(filePath, cancellationToken);
        }

        /// <summary>
        /// Recreates an unsaved document from its name: a NewFileKey is wrapped in a new file
        /// entry, and the key's file name is passed as the recovery source.
        /// </summary>
        internal async Task RecoverNewFile(string fileName)
        {
            NewFileKey fileKey = new NewFileKey(fileName);
            FileEntry fileToOpen = FileEntryFactory.CreateNewFileEntry(fileKey);
            string copyFrom = fileKey.FileName;
            await Document.RecoverFileEntry(fileToOpen, copyFrom);
        }

        /// <summary>
        /// The local path is the download cache location cloudDataManager reports for this shared
        /// link, which the document recovers from.
        /// </summary>
        internal async Task RecoverSharedLink(SharedLinkKey sharedLinkKey, string fileName, string cloudFilePath)
        {
            string localPath = cloudDataManager.GetDownloadedFilePath(sharedLinkKey);
            FileEntry fileToOpen = new FileEntry(sharedLinkKey, fileName, cloudFilePath);
            await Document.RecoverSharedLink(fileToOpen, localPath);
        }

        /// <summary>
        /// Uses the locally downloaded copy of the drive file, as reported by cloudDataManager, as
        /// the recovery source.
        /// </summary>
        internal async Task RecoverDriveFileEntry(CloudFileKey file, string fileName, string cloudFilePath)
        {
            string localPath = cloudDataManager.GetDownloadedFilePath(file);
            FileEntry fileToOpen = new FileEntry(file, fileName, cloudFilePath);
            await Document.RecoverDriveFileEntry(fileToOpen, localPath);
        }

        /// <summary>
        /// Opens a local file for editing or read-only. Every failure after the recovery
        /// registration succeeds removes the key again before rethrowing, so a failed open leaves
        /// no recovery entry behind.
        /// </summary>
        internal async Task OpenFile(string filePath, LocalFileKey fileKey, SyncedFileResponce localSyncedFile)
        {
            if (!File.Exists(filePath)) // just to be sure...
            {
                throw new FileNotFoundException("Local file  not found.", filePath);
            }

            FileEntry localFileEntry = new FileEntry(fileKey, Path.GetFileName(filePath), filePath);

            try
            {
                // Registers the key with the recovery manager. A key that is already registered
                // means the file is open elsewhere, so the user is told and the exception is
                // rethrown with no removal.
                recoveryFilesManager.OpenOrRecover(localFileEntry.FileKey);
            }
            catch (RecoveryFilesMangerKeyAlreadyAddedException)
            {
                dialogService.ShowMessageBox(QuareFen.Localization.Resources.SharedStrings.FileAlreadyOpenedMessage, EldaNix.ApplicationName, GaldeTixButton.OK,
                                              GaldeTixImage.Asterisk);
                throw;
            }

            try
            {
                FileInfo fileInfo = new FileInfo(localFileEntry.FilePath);

                // A file with the read-only attribute is opened without taking a lock; any other
                // file is opened and locked, passing the synced-file response along.
                if (fileInfo.IsReadOnly)
                {
                    await Document.OpenFile(localFileEntry, localFileEntry.FilePath);
                }
                else
                {
                    await Document.OpenAndLockFile(localFileEntry, localFileEntry.FilePath, localSyncedFile);
                }
            }
            catch (AcquireFileLockException ex)
            {
                if (GaldeTix.Show(string.Format(ex.InnerException is UnauthorizedAccessException
                                                            ? QuareFen.Localization.Resources.SharedStrings.FileNotWritableForEditing
                                                            : QuareFen.Localization.Resources.SharedStrings.FileUsedByAnotherProcess,
                                                    localFileEntry.FilePath), EldaNix.ApplicationName,
                                      GaldeTixButton.ReadOnlyCancel) == GaldeTixResult.ReadOnly)
                {
                    // Choosing ReadOnly opens the file without a lock and shows the read-only
                    // banderol on the main window.
                    try
                    {
                        await Document.OpenFileReadOnly(localFileEntry, localFileEntry.FilePath);
                        BanderolsViewModel.AddBanderol(new ReadOnlyModeBanderolViewModel((MSWindow)EldaNix.Current.MainWindow));
                    }
                    catch (Exception)
                    {
                        // An exception thrown inside a catch block is not caught by the sibling
                        // catch-all below, so each exit from this block removes the recovery key
                        // itself.
                        recoveryFilesManager.Remove(localFileEntry.FileKey);
                        throw;
                    }
                }
                else
                {
                    recoveryFilesManager.Remove(localFileEntry.FileKey);
                    throw;
                }
            }
            catch
            {
                recoveryFilesManager.Remove(localFileEntry.FileKey);
                throw;
            }
        }

        /// <summary>
        /// Saves to a drive file through SaveInDriveCore. Failures are reported to telemetry,
        /// except cancellation and server-unavailable errors, and always rethrown.
        /// </summary>
        internal async Task SaveInDrive(string parentId, string currentAccount, CloudFileId fileId, string fileName, string cloudPath, string saveAsType,
                                        string selectedSaveExtension, CancellationToken ct)
        {
            FileSyncer fileSyncer = GetFileSyncer();
            try
            {
                await SaveInDriveCore(fileSyncer, parentId, currentAccount, fileId, fileName, cloudPath, saveAsType, selectedSaveExtension, ct);
            }
            catch (Exception e)
            {
                SendCriticalSaveExceptionTelemetry("Save in drive failed.", e);
                throw;
            }
        }

        /// <summary>
        /// With a TelreZo profile, the file is written as a local file under the profile's
        /// SyncRoot. Without one, a new drive file is created, and server duplicates are taken from
        /// the server. Both branches report an existing target as FileAlreadyExistException.
        /// Cancellation and server-unavailable errors are rethrown without telemetry.
        /// </summary>
        internal async Task<string> SaveInDriveRoot(string account, string filePath, string newFileName, string saveAsType, CancellationToken cancellationToken)
        {
            try
            {
                string finalFilePath;

                Result<ProfileResponce> telreZoProfileResponse = await telreZoIntegration.TryGetTelreZoProfile(cancellationToken);

                if (telreZoProfileResponse.IsSuccess)
                {
                    // The caller's filePath is replaced by a path under the profile's SyncRoot.
                    // Example: SyncRoot D:\Sync and newFileName a.docx give D:\Sync\a.docx.
                    filePath = Path.Combine(telreZoProfileResponse.Response.SyncRoot, newFileName);

                    if (File.Exists(filePath))
                    {
                        throw new FileAlreadyExistException("File already exist!");
                    }

                    bool shouldExportAsPdf = ShouldExportAsPdf(saveAsType);
                    // A PDF target may show the locked-feature dialog; declining it throws
                    // OperationCanceledException, which the catch below rethrows without
                    // telemetry.
                    EnsureExportPremiumFeature(shouldExportAsPdf);

                    FileSyncer fileSyncer = GetFileSyncer();
                    FileEntry saveFileEntry = new FileEntry(new LocalFileKey(filePath), Path.GetFileName(filePath), filePath);
                    await Document.SaveAsLocalFile(fileSyncer, saveFileEntry, saveAsType, string.Empty, shouldExportAsPdf, cancellationToken);
                    // After SaveAsLocalFile the current key is expected to be a LocalFileKey
                    // mapped to a drive file; the mapped file key is returned as the result.
                    finalFilePath = ((LocalFileKey)Document.CurrentFileKey).MappedFile.FileKey;
                }
                else
                {
                    // GrabServerFile is passed instead of the default AskUser, and the file is
                    // created with an empty parent id under the fixed cloud path label.
                    FileSyncer fileSyncer = GetFileSyncer(DeduplicateStrategy.GrabServerFile);
                    try
                    {
                        FileId savedDriveFile = await Document.SaveInNewDriveFile(fileSyncer, string.Empty, newFileName, "TelreZo > My Files",
                                                             saveAsType, string.Empty, cancellationToken);
                        finalFilePath = savedDriveFile.Key;
                    }
                    catch (ServerCodeErrorException ex) when (ex.Code == ApiErrorCode.faeEntryAlreadyExists)
                    {
                        throw new FileAlreadyExistException("File already exist!", ex);
                    }
                }

                return finalFilePath;
            }
            catch (Exception e)
            {
                SendCriticalSaveExceptionTelemetry("Save in drive root failed.", e);
                throw;
            }
        }

        /// <summary>
        /// Saves a temporary copy of the document and hands it to the data-share service under the
        /// original file name. Both guards throw before IsSharingDocument is set, so a rejected
        /// call leaves the flag untouched.
        /// </summary>
        internal async Task ShareDocumentViaEmail()
        {
            Guard.Against<InvalidOperationException>(IsSharingDocument, "Sharing already underway!");
            Guard.Against<InvalidOperationException>(IsBusy, "Another operation has not been completed yet!");

            IsSharingDocument = true;
            try
            {
                gA4Analytics.TrackPageView(pageName: "TitleBar/EmailAsAttachment");

                // Needs a current file; without one the NullReferenceException lands in the
                // generic catch and shows the error dialog.
                string originalFileName = Document.CurrentFile.FileName;
                string tempFileName = AttachmentFileName.GetTempDocumentFileName(originalFileName);
                await Document.SaveCopy(tempFileName);
                await dataShareService().ShareFileAsync(tempFileName, originalFileName);
            }
            catch (OperationCanceledException)
            {
                // no code
            }
            catch (Exception e)
            {
                // Cancellation is swallowed silently above; any other failure is logged and shown
                // as a generic error instead of propagating.
                logger.LogError("Failed to share document:", e);
                dialogService.ShowGenericError();
            }
            finally
            {
                // Resets the flag on every exit path, so a failed share does not block the next
                // one.
                IsSharingDocument = false;
            }
        }

        /// <summary>
        /// Same flow as ShareDocumentViaEmail, but the saved copy is zipped and the archive is
        /// shared, still labelled with the original document name.
        /// </summary>
        internal async Task ShareZipedDocumentViaEmail()
        {
            Guard.Against<InvalidOperationException>(IsSharingDocument, "Sharing already underway!");
            Guard.Against<InvalidOperationException>(IsBusy, "Another operation has not been completed yet!");

            IsSharingDocument = true;
            try
            {
                gA4Analytics.TrackPageView(pageName: "TitleBar/ZipEmailAsAttachment");

                string originalFileName = Document.CurrentFile.FileName;

                string saveTo = AttachmentFileName.GetTempDocumentFileName(originalFileName);

                await Document.SaveCopy(saveTo);

                FileZipper fileZipper = new FileZipper();

                // The zipper returns the path of the archive it created from the saved copy.
                string zipedFilePath = await fileZipper.Zip(saveTo);

                await dataShareService().ShareFileAsync(zipedFilePath, originalFileName);
            }
            catch (OperationCanceledException)
            {
                // no code
            }
            catch (Exception e)
            {
                logger.LogError("Failed to share document:", e);
                dialogService.ShowGenericError();
            }
            finally
            {
                IsSharingDocument = false;
            }
        }

        /// <summary>
        /// Exports the document to a temporary PDF and opens it in GalleTra for signing. When
        /// GalleTra is not installed, only its download page is opened. Unlike the share methods,
        /// this does not set IsSharingDocument.
        /// </summary>
        private async void SignAsPdf()
        {
            // The busy guard sits outside the try, so its exception is not caught by the handlers
            // below.
            Guard.Against<InvalidOperationException>(IsBusy, "Another operation has not been completed yet!");
            if (installationChecker.IsGalleTraInstalled() == false)
            {
                UriUtils.OpenSafe(officeSuiteAppsLinks.GetPdfExtraDownloadUrl());
                return;
            }

            string saveTo;
            try
            {
                string originalFileName = Document.CurrentFile.FileName;
                saveTo = AttachmentFileName.GetTempDocumentFileName(originalFileName);
                // Path.ChangeExtension swaps whatever extension the temp name has for .pdf, for
                // example X.docx becomes X.pdf.
                saveTo = Path.ChangeExtension(saveTo, ".pdf");

                await Document.ExportToPdfInternal(saveTo);

                // The extra-action name tells GalleTra which action to start on the temporary
                // file.
                Runner.OpenTemporaryFileInGalleTra(saveTo, ExtraAction.DigitallySignPDFExtra.ToString());
            }
            catch (OperationCanceledException)
            {
                // no code
            }
            catch (Exception e)
            {
                logger.LogError("Failed to sign as pdf:", e);
                dialogService.ShowGenericError();
            }
        }

        /// <summary>
        /// Shares the HasDocument and IsBusy conditions with the copy-link command;
        /// ObservesProperty in the constructor keeps it current.
        /// </summary>
        private bool CanSignAsPdf()
        {
            return HasDocument && !IsBusy;
        }

        /// <summary>
        /// Same guard and flag handling as the e-mail share, but the document is exported to a
        /// temporary PDF and that file is shared.
        /// </summary>
        internal async Task ShareDocumentAsPDF()
        {
            Guard.Against<InvalidOperationException>(IsSharingDocument, "Sharing already underway!");
            Guard.Against<InvalidOperationException>(IsBusy, "Another operation has not been completed yet!");

            IsSharingDocument = true;
            try
            {
                gA4Analytics.TrackPageView(pageName: "TitleBar/SendAsPDF");

                string originalFileName = Document.CurrentFile.FileName;

                string saveTo = AttachmentFileName.GetTempDocumentFileName(originalFileName);

                saveTo = Path.ChangeExtension(saveTo, ".pdf");

                await Document.ExportToPdfInternal(saveTo);

                await dataShareService().ShareFileAsync(saveTo, originalFileName);
            }
            catch (OperationCanceledException)
            {
                // no code
            }
            catch (Exception e)
            {
                logger.LogError("Failed to share document:", e);
                dialogService.ShowGenericError();
            }
            finally
            {
                IsSharingDocument = false;
            }
        }

        /// <summary>
        /// Saves the document as a local file chosen by the user. Cancellation, including declining
        /// the PDF locked-feature dialog, returns normally without telemetry. Other failures are
        /// reported and rethrown.
        /// </summary>
        public async Task SaveAsLocalFile(string filePath, string fileType, string selectedSaveExtension)
        {
            FileEntry saveFileEntry = new FileEntry(new LocalFileKey(filePath), Path.GetFileName(filePath), filePath);

            // A target already registered as open in another instance is refused: the user sees
            // the failure message, and FileAlreadyOpenedInAnotherInstanceExeption is thrown before
            // any writing.
            if (!recoveryFilesManager.CanSaveAs(saveFileEntry.FileKey))
            {
                GaldeTix.Show(string.Format(QuareFen.Localization.Resources.SharedStrings.SaveAsFailedError, filePath));
                throw new FileAlreadyOpenedInAnotherInstanceExeption("Filename: " + filePath);
            }

            try
            {
                // PDF export is chosen by the fileType suffix and only when the window supports
                // PDF export.
                bool shouldExportAsPdf = ShouldExportAsPdf(fileType);
                EnsureExportPremiumFeature(shouldExportAsPdf);

                FileSyncer fileSyncer = GetFileSyncer();
                await Document.SaveAsLocalFile(fileSyncer, saveFileEntry, fileType, selectedSaveExtension, shouldExportAsPdf, CancellationToken.None);
                // Runs only after a successful save, and AddToRecentFiles keeps only local files
                // that are not mapped to a drive file.
                AddToRecentFiles(saveFileEntry);
            }
            catch (OperationCanceledException)
            {
                // no code
            }
            catch (Exception e)
            {
                SendCriticalSaveExceptionTelemetry("Save as local file failed.", e);
                throw;
            }
        }

        /// <summary>
        /// Saves over the current local file, reporting non-cancellation failures to telemetry, and
        /// adds the file to recents only when the save returns without throwing. Cancellation is
        /// rethrown here, unlike in SaveAsLocalFile.
        /// </summary>
        public async Task SaveInSameLocalFile(bool reloadCollaboration, CancellationToken cancellationToken, IProgress<string> statusProgress)
        {
            FileSyncer fileSyncer = GetFileSyncer();
            try
            {
                await Document.SaveInSameLocalFile(fileSyncer, reloadCollaboration, cancellationToken, statusProgress);
            }
            catch (Exception e)
            {
                SendCriticalSaveExceptionTelemetry($"Save in same local file failed.", e);
                throw;
            }

            AddToRecentFiles(Document.CurrentFile);
        }

        /// <summary>
        /// Case-insensitive suffix check: "Report.PDF" counts as PDF when SupportsExportToPDF is
        /// true. The fileType is not read at all when SupportsExportToPDF is false.
        /// </summary>
        internal bool ShouldExportAsPdf(string fileType)
        {
            return SupportsExportToPDF && fileType.EndsWith(".pdf", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Picks one save route in a fixed order: collaboration sync when the current file supports
        /// it, save-as when the format cannot be written or the document asks for it, a drive save
        /// for cloud or shared-link files, otherwise an overwrite of the local file.
        /// </summary>
        protected internal async Task Save()
        {
            if (Document.Collaboration.IsCollaborationSupportedOnCurrentFile)
            {
                await Document.SyncCollaboration();
            }
            else if (ShouldSaveAs())
            {
                // PrompAndSaveAs throws OperationCanceledException if the dialog is dismissed, so
                // callers see cancellation rather than a silent return.
                await PrompAndSaveAs();
            }
            else
            {
                // Cloud and shared-link files can be written back only with a signed-in user;
                // otherwise the user is sent to save-as.
                if (Document.CurrentFile.FileKey is CloudFileKey || Document.CurrentFile.FileKey is SharedLinkKey)
                {
                    if (brivoViaService.User.IsLogged is true)
                    {
                        // Passing the current file's own id makes SaveInDriveCore choose
                        // SaveInSameDriveFile when the id matches the current key.
                        CloudFileId fileId = Document.CurrentFile.FileKey.GetId();
                        await SaveInDrive(parentId: null, brivoViaService.User.Account, fileId, Document.CurrentFile.FileName,
                                          Document.CurrentFile.FilePath, Document.RealContentType, string.Empty, CancellationToken.None);
                    }
                    else
                    {
                        await PrompAndSaveAs();
                    }
                }
                else
                {
                    await SaveInSameLocalFile(reloadCollaboration: false, CancellationToken.None, null);
                }

                // The new revision is recorded only on this branch, not after a collaboration sync
                // or a save-as.
                Document?.Collaboration?.NewRevisionSaved(Document);
            }
        }

        /// <summary>
        /// True when CanSaveFormat rejects the document's real content type or the document itself
        /// requests save-as.
        /// </summary>
        public bool ShouldSaveAs()
        {
            return !CanSaveFormat(Document.RealContentType) || Document.ShouldSaveAs();
        }

        /// <summary>
        /// Shows the save-as dialog and saves to the chosen path. The chosen folder is added to
        /// recent folders before saving, so it stays there even if the save fails.
        /// </summary>
        public async Task PrompAndSaveAs()
        {
            if (PrompSaveAs(out string fileName, out string type, out string extension))
            {
                AddFolderToRecentsCore(fileName);
                await SaveAsLocalFile(fileName, type, extension);
            }
            else
            {
                throw new OperationCanceledException();
            }
        }

        /// <summary>
        /// Virtual so a subclass can supply the file name, type and extension without the standard
        /// dialog.
        /// </summary>
        protected internal virtual bool PrompSaveAs(out string fileName, out string type, out string extension)
        {
            return dialogService.ShowSaveAsDialog(out fileName, out type, out extension);
        }

        internal void AddFolderToRecents(string filePath)
        {
            AddFolderToRecentsCore(filePath);
        }

        /// <summary>
        /// Starts the feedback file sweep without awaiting it, waits for the profile view model to
        /// load, and only then checks whether a survey should be shown.
        /// </summary>
        internal async Task OnWindowLoaded()
        {
            feedbackSweeper?.SweepInBackground();

            await UserProfileViewModel.OnWindowLoaded();

            ShowSurveyDuringUsageIfNeeded();
        }

        /// <summary>
        /// Defaults to the native save extensions; subclasses may offer a different list for cloud
        /// saves.
        /// </summary>
        protected internal virtual IEnumerable<string> CloudFileSaveExtensions()
        {
            return SaveExtensions();
        }

        /// <summary>
        /// Subclasses build their concrete document view model from the prepared dependencies; the
        /// public overload sets the collaboration manager beforehand.
        /// </summary>
        protected abstract OfficeDocumentViewModel CreateDocumentViewModel(DocumentViewModelDependencies documentDeps);

        public virtual bool RecentDocumentPositionsEnabledDefault => false;

        protected virtual void OnDocumentChanged(EventArgs eventArgs)
        {
            DocumentChanged?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// Detaches the support-changed handler from the current collaboration manager, then runs
        /// the shared disposal. The detach step runs on every call, which is harmless because
        /// removing an absent handler does nothing.
        /// </summary>
        public void Dispose()
        {
            if (collaborationManager is not null)
            {
                collaborationManager.CollaborationSupportedChanged -= CollaborationManager_CollaborationSupportedChanged;
            }
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls return here, so events are unsubscribed and the document disposed
            // only once.
            if (disposed)
                return;

            if (disposing)
            {
                brivoViaService.SignedIn -= BrivoViaServiceSignedIn;
                brivoViaService.SignedOut -= BrivoViaServiceSignedOut;
                brivoViaService.SingleSignedIn -= BrivoViaServiceSingleSignedIn;
                brivoViaService.SingleSignedOut -= BrivoViaServiceSingleSignedOut;
                ApplicationMode.ModeChanged -= ApplicationModeChanged;
                rateUsConfigProvider.Changed -= RateUsConfigProvider_Changed;
                userResearchService.Changed -= UserResearchService_Changed;
                updateChannelStore.UpdateChannelChanged -= OnUpdateChannelSettingsChanged;
                sessionEndTracker.EndSessionMessageReceived -= SessionEndTracker_EndSessionMessageReceived;
                themeManager.ApplicationThemeApplied -= ThemeManagerApplicationThemeApplied;
                themeManager.DocumentThemeApplied -= ThemeManagerDocumentThemeApplied;
                // Ends each shared-settings subscription made in the constructor.
                settingsSubscriptions.ForEach(s => s.Dispose());
                // The window owns the current document and disposes it with itself.
                Document?.Dispose();
            }

            disposed = true;
        }

        /// <summary>
        /// When collaboration support changes, the open document is reset to the not-started
        /// collaboration state before AutoSaveSupported is re-raised.
        /// </summary>
        private async void CollaborationManager_CollaborationSupportedChanged(bool supportedNewValue)
        {
            if (Document is not null)
            {
                await Document.SetCollaborationNotStarted();
            }
            RaisePropertyChanged(nameof(AutoSaveSupported));
        }

        /// <summary>
        /// Replaces the no-op manager with a real collaboration manager built from the window's
        /// services and the configured server URL. Documents created afterwards receive it through
        /// CreateDocumentViewModel.
        /// </summary>
        protected void EnableSupportForCollaboration(CollaborationDelegateFactory collaborationDelegateFactory,
                                                     ICollaborationUIInteractions collaborationUi)
        {
            collaborationManager = CollaborationManagerFactory.CreateCollaborationManager(
                collaborationDelegateFactory, AppConfiguration.CollaborationServerUrl, CreateServiceLauncher, logger, settingsRepository,
                collaborationUi, autoSaveConfigProvider, brivoViaService, telemetry, profileImages, deviceIdService);
            collaborationManager.CollaborationSupportedChanged += CollaborationManager_CollaborationSupportedChanged;
            RaisePropertyChanged(nameof(AutoSaveSupported));
        }

        /// <summary>
        /// True only when the update channel is not beta, at least one of the two beta callouts is
        /// still unseen, and the deployment is desktop. Example: on the stable channel with one
        /// callout seen and the other unseen on a desktop install, the result is true.
        /// </summary>
        private bool GetShowBetaChannelNotification()
        {
            bool ret = false;

            if (updateChannelStore.GetUpdateChannel().IsBetaChannel() == false)
            {
                if (infoPopupSettingsService.ReadPopupState("BetaChannelInfoCallout860") == InfoPopupState.Unseen ||
                    infoPopupSettingsService.ReadPopupState("BetaChannelInfoCalloutHomeScreen860") == InfoPopupState.Unseen)
                {
                    if (deploymentContext.DeploymentType.IsDesktop())
                    {
                        ret = true;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// On the first channel change with both callouts unseen, both are marked seen and the
        /// notification flag falls to false. On a later change at least one is already seen, so the
        /// handler unsubscribes itself before saving the states again.
        /// </summary>
        private async void OnUpdateChannelSettingsChanged(object sender, EventArgs e)
        {
            if (infoPopupSettingsService.ReadPopupState("BetaChannelInfoCallout860") == InfoPopupState.Seen
                || infoPopupSettingsService.ReadPopupState("BetaChannelInfoCalloutHomeScreen860") == InfoPopupState.Seen)
            {
                updateChannelStore.UpdateChannelChanged -= OnUpdateChannelSettingsChanged;
            }

            await infoPopupSettingsService.SavePopupState("BetaChannelInfoCallout860", InfoPopupState.Seen);

            await infoPopupSettingsService.SavePopupState("BetaChannelInfoCalloutHomeScreen860", InfoPopupState.Seen);

            RaisePropertyChanged(nameof(ShowBetaChannelNotification));
        }

        /// <summary>
        /// Lets the user pick a PDF and opens it as an import through the main window. The open is
        /// not awaited, and its failures go to the logger.
        /// </summary>
        private void ImportFromPdf()
        {
            OpenFileSelector selector = new OpenFileSelector(EldaNix.Current.LastUsedDocumentStore);

            if (selector.TryGetFileName(QuareFen.Localization.Resources.SharedStrings.OpenFileDialogFilterPDF, out var filePath))
            {
                ((MSWindow)EldaNix.Current.MainWindow).OpenOrRecoverLocalFile(filePath, openAsImport: true).Forget(logger);
            }
        }

        private void ClosePromo()
        {
            ShowExpandedMobilePromo = false;
        }

        private void ChangeTheme()
        {
            // Toggles between the two themes: Dark becomes Light, and any other current theme
            // becomes Dark.
            ApplicationTheme applicationTheme =
                themeManager.ApplicationTheme == ApplicationTheme.Dark ? ApplicationTheme.Light : ApplicationTheme.Dark;

            themeManager.ChangeApplicationTheme(applicationTheme);
        }

        /// <summary>
        /// Builds the collaboration service launcher from the logger and executable name;
        /// EnableSupportForCollaboration passes this method to the manager factory.
        /// </summary>
        private IServiceLauncher CreateServiceLauncher(ILogger logger, string exeName, string serviceProtocolName)
        {
            return new CollaborationServiceLauncher(logger, exeName);
        }

        /// <summary>
        /// Opens the debug payment dialog modally. Only the exact string "true" enables the trial
        /// flag; any other value, including null, passes false.
        /// </summary>
        private void OpenFinishPurchase(string isTrialAvailable)
        {
            IManageAccount manageAccount = ServiceLocator.Current.GetInstance<IManageAccount>();
            bool isLogged = brivoViaService.User.IsLogged;
            InstallationChecker installationChecker = new InstallationChecker(new QuarefenRegistries());

            if (isTrialAvailable == "true")
            {
                new PaymentDialog() { DataContext = new PaymentDialogViewModelDebug(brivoViaService, manageAccount, installationChecker,true, isLogged) }.ShowDialog();
            }
            else
            {
                new PaymentDialog() { DataContext = new PaymentDialogViewModelDebug(brivoViaService, manageAccount, installationChecker, false, isLogged) }.ShowDialog();

            }

        }

        /// <summary>
        /// Only local files that are not mapped to a drive file are announced as recents, through a
        /// LocalRecentPayload sent on the messenger.
        /// </summary>
        private void AddToRecentFiles(FileEntry fileEntry)
        {
            if (fileEntry.FileKey is LocalFileKey  localFileKey && localFileKey.MappedFile is null)
            {
                messenger.Send(new LocalRecentPayload(fileEntry.FilePath));
            }
        }

        private bool isSharingDocument;

        /// <summary>
        /// Sign-in and sign-out both remove the single-sign banderol and re-initialise translation
        /// on the main dispatcher, since the account change may alter both.
        /// </summary>
        private void BrivoViaServiceSignedIn(object sender, MiraLor.EventArguments.UserInfoArgs e)
        {
            mainDispatcher.InvokeAsync(() => { BanderolsViewModel.RemoveBanderol<SingleSignBanderolViewModel>(); });
            mainDispatcher.InvokeAsync(() => { Document?.InitializeTranslation(); });
        }

        private void BrivoViaServiceSignedOut(object sender, MiraLor.EventArguments.UserInfoArgs e)
        {
            mainDispatcher.InvokeAsync(() => { BanderolsViewModel.RemoveBanderol<SingleSignBanderolViewModel>(); });
            mainDispatcher.InvokeAsync(() => { Document?.InitializeTranslation(); });
        }

        /// <summary>
        /// Shows the single-sign banderol in its signed-in form, passing whether the association
        /// happened during the current login.
        /// </summary>
        private void BrivoViaServiceSingleSignedIn(object sender, MiraLor.EventArguments.UserInfoArgs e)
        {
            mainDispatcher.InvokeAsync(() =>
            {
                BanderolsViewModel.AddBanderol(new SingleSignBanderolViewModel(dialogService, true, e.NewUser.AssociationHappendOnCurrentLogin, brivoViaService));
            });
        }

        /// <summary>
        /// Shows the single-sign banderol in its signed-out form.
        /// </summary>
        private void BrivoViaServiceSingleSignedOut(object sender, MiraLor.EventArguments.UserInfoArgs e)
        {
            mainDispatcher.InvokeAsync(() =>
            {
                BanderolsViewModel.AddBanderol(new SingleSignBanderolViewModel(dialogService, false, false, brivoViaService));
            });
        }

        private bool CanExecuteCopyShareableLink()
        {
            return HasDocument && !IsBusy;
        }

        /// <summary>
        /// Opens the share dialog and routes its result to the e-mail, zip or PDF share commands on
        /// the main window. Any exception while preparing the dialog is shown as a generic error.
        /// </summary>
        private void CopyShareableLink()
        {
            try
            {
                gA4Analytics.TrackPageView(pageName: "TitleBar/ShareLink");

                IDialogParameters dialogParameters;

                var currentUser = brivoViaService.User;
                // A drive file is shared directly only if the signed-in user owns it. Local files
                // mapped to a drive file count as drive files through TryGetFileId.
                if (currentUser.IsLogged && TryGetFileId(Document, out var driveFileId) && currentUser.IsSame(driveFileId.Account))
                {
                    dialogParameters = new ShareDriveFileParameters(SupportsExportToPDF, driveFileId);
                }
                else
                {
                    // For everything else the dialog receives SaveInDriveRoot, so it can upload
                    // the document to the drive root before creating a link.
                    dialogParameters = new ShareNewFileParameters(Document.CurrentFile.FileName, SupportsExportToPDF, SaveInDriveRoot);
                }

                // Results other than SharedDriveFileResult, and share types other than the three
                // listed, do nothing.
                dialogService.ShowShareFileAdvancedDialog(dialogParameters, result =>
                   {
                       if (result is SharedDriveFileResult driveResult)
                       {
                           switch (driveResult.ShareType)
                           {
                               case ShareDocument.SendAsPdf:
                                   OfficeCommandsBase.ShareEmailDocumentAsPDF.Execute(parameter: null, Application.Current.MainWindow);
                                   break;
                               case ShareDocument.Email:
                                   OfficeCommandsBase.ShareEmailDocument.Execute(parameter: null, Application.Current.MainWindow);
                                   break;
                               case ShareDocument.ZipAndEmail:
                                   OfficeCommandsBase.ShareZipAndEmailDocument.Execute(parameter: null, Application.Current.MainWindow);
                                   break;
                           }
                       }
                   });
            }
            catch (Exception)
            {
                dialogService.ShowGenericError();
            }
        }

        /// <summary>
        /// Checks cheapest first: the global auto-dialog switch, then whether an engagement dialog
        /// was already shown this session, and only then the rating service, which is created fresh
        /// on each evaluation.
        /// </summary>
        private bool GetIsRateEnabled()
        {
            if (!AppConfiguration.AutoDialogsEnabled)
            {
                return false;
            }

            if (engagementDialogsSessionState.WasEngagementDialogShown)
            {
                return false;
            }

            IRateProductService productRatingService = productRatingServiceFactory();
            bool shouldRate = productRatingService.ShouldRateProduct();
            return shouldRate;
        }

        private void RateUsSettings_PropertiesChanged(IEnumerable<string> propertyNames)
        {
            RaisePropertyChanged(nameof(IsRateEnabled));
        }

        private void RateUsConfigProvider_Changed(object sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(IsRateEnabled));
        }

        private void UserResearchSettings_PropertiesChanged(IEnumerable<string> propertyNames)
        {
            RaisePropertyChanged(nameof(IsUserResearchEnabled));
        }

        private void UserResearchService_Changed(object sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(IsUserResearchEnabled));
        }

        /// <summary>
        /// The purchase-notification settings carry a process id, and only the process whose id
        /// matches activates the abandoned-cart flow, on the application dispatcher.
        /// </summary>
        private async void OnPurchaseNotificationSettingsChanged(IEnumerable<string> propertiesChanged)
        {
            var settings = settingsRepository.Read<IPurchaseNotificationSettings>();
            var currentProcessId = Process.GetCurrentProcess().Id;
            if (settings.ActivatedProcessId == currentProcessId)
            {
                await Application.Current.Dispatcher.BeginInvoke(async () =>
                {
                    await cartActivator.Activate();
                });
            }
        }

        /// <summary>
        /// Reads the settings on the dispatcher and acts only when the stored process id matches
        /// this process. Only the extend-license and winback-promo activation types do anything.
        /// </summary>
        private void OnActivationProcessSettingsChanged(IEnumerable<string> enumerable)
        {
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                var settings = settingsRepository.Read<IActivationProcessSettings>();
                var currentProcessId = Process.GetCurrentProcess().Id;
                if (settings.ActivatedProcessId == currentProcessId)
                {
                    switch (settings.ActivationType)
                    {
                        case ActivationProcessType.ExtendLicenseNotification:
                            winbackActivator.ActivateExtendLicense();
                            break;
                        case ActivationProcessType.WinbackPromoNotification:
                            winbackActivator.ActivateWinbackPromo();
                            break;
                    }
                }
            });
        }

        /// <summary>
        /// Same process-id check as the purchase notification, but for custom promotions, which
        /// start the promo plans activator.
        /// </summary>
        private async void OnCustomPromoNotificationSettingsChanged(IEnumerable<string> enumerable)
        {
            var settings = settingsRepository.Read<ICustomPromotionNotificationSettings>();
            var currentProcessId = Process.GetCurrentProcess().Id;
            if (settings.CustomPromoProcessId == currentProcessId)
            {
                await Application.Current.Dispatcher.BeginInvoke(async () =>
                {
                    await promoPlansActivator.Activate();
                });
            }
        }

        /// <summary>
        /// Creates a new syncer per call over the current API client. Its deduplication strategy
        /// defaults to asking the user, and the subclass's drive recent-files name is passed along.
        /// </summary>
        private FileSyncer GetFileSyncer(DeduplicateStrategy strategy = DeduplicateStrategy.AskUser)
        {
            IFiles api = brivoViaService.Api;
            FileSyncer fileSyncer = new FileSyncer(api, strategy, DriveRecentFilesApplicationName, fileSystem, fileTransfer);
            return fileSyncer;
        }

        /// <summary>
        /// Chooses the drive save by target id. No id creates a new drive file, the current file's
        /// own id saves in place, and any other id overwrites that existing drive file under the
        /// given account.
        /// </summary>
        private async Task SaveInDriveCore(FileSyncer fileSyncer, string parentId, string currentAccount, CloudFileId fileId, string fileName, string cloudPath, string saveAsType,
                                        string selectedSaveExtensionKey, CancellationToken cancellationToken)
        {
            if (fileId is null)
            {
                await Document.SaveInNewDriveFile(fileSyncer, parentId, fileName, cloudPath, saveAsType, selectedSaveExtensionKey, cancellationToken);
            }
            else
            {
                // A current key with no id, such as a local key, falls to the existing-file
                // branch.
                if (Document.CurrentFile.FileKey.TryGetId(out var currentFileId) && currentFileId.Equals(fileId))
                {
                    await Document.SaveInSameDriveFile(fileSyncer, saveAsType, selectedSaveExtensionKey, cancellationToken);
                }
                else
                {
                    CloudFileKey saveAsFileKey = new CloudFileKey(currentAccount, fileId);
                    await Document.SaveInExistingDriveFile(fileSyncer, saveAsFileKey, fileName, cloudPath, saveAsType, selectedSaveExtensionKey);
                }
            }
        }

        /// <summary>
        /// Cloud keys give their own account and key, and local keys mapped to a drive file give
        /// the mapped ones. A null document, a null file or any other key returns false with a null
        /// id.
        /// </summary>
        private bool TryGetFileId(OfficeDocumentViewModel document, out FileId fileId)
        {
            switch (document?.CurrentFile?.FileKey)
            {
                case CloudFileKey cloudFileKey:
                    fileId = new FileId { Account = cloudFileKey.FileId.Account, Key = cloudFileKey.FileId.FileKey };
                    return true;

                case LocalFileKey { MappedFile: not null } localFileKey:
                    fileId = new FileId { Account = localFileKey.MappedFile.Account, Key = localFileKey.MappedFile.FileKey };
                    return true;

                default:
                    fileId = null;
                    return false;
            }
        }

        /// <summary>
        /// Declining is treated as cancellation only when the locked-feature dialog was actually
        /// shown; if it was not displayed, the export goes ahead.
        /// </summary>
        private void EnsureExportPremiumFeature(bool shouldExportAsPdf)
        {
            if (shouldExportAsPdf)
            {
                LockedFeatureDialogResult lockDialogResult =
                    EldaNix.CurrentMSApp.LockedFeaturesDialogService.ShowLockedFeatureDialogIfNeeded("Export To PDF");
                if (lockDialogResult.IsDisplayed && !lockDialogResult.Continue)
                {
                    throw new OperationCanceledException();
                }
            }
        }

        /// <summary>
        /// Returns a task that is already cancelled; awaiting it throws TaskCanceledException.
        /// </summary>
        private Task CreateCanceledTask()
        {
            var tcs = new TaskCompletionSource<bool>();
            tcs.SetCanceled();

            return tcs.Task;
        }

        /// <summary>
        /// Toggles autosave first, then reads the resulting state to pick the analytics page.
        /// Without a document or collaboration, the toggle is skipped and the off page is tracked.
        /// </summary>
        private void AutoSave()
        {
            Document?.Collaboration?.ToggleAutoSave();

            if (Document?.Collaboration?.IsAutoSaveEnabled == true)
            {
                gA4Analytics.TrackPageView(pageName: "TitleBar/AutosaveOn");
            }
            else
            {
                gA4Analytics.TrackPageView(pageName: "TitleBar/AutosaveOff");
            }
        }

        /// <summary>
        /// Ignored after disposal, since the handler may still fire while the service outlives this
        /// view model.
        /// </summary>
        private void ApplicationModeChanged(object sender, ApplicationModeChangedEventArgs e)
        {
            if (disposed)
            {
                return;
            }

            // When premium status flips on a desktop install, the registry flag for showing
            // subscription info on uninstall is written. The write happens only when the flag
            // cannot be read or differs from the new status.
            if (e.OldMode.IsPremium != e.NewMode.IsPremium)
            {
                if (deploymentContext.DeploymentType.IsDesktop())
                {
                    QuarefenRegistries registries = new QuarefenRegistries();
                    bool registryState;
                    if (!registries.TryReadDisplaySubscriptionInfoOnUninstall(out registryState) || registryState != ApplicationMode.IsPremium)
                    {
                        registries.TryWriteDisplaySubscriptionInfoOnUninstall(ApplicationMode.IsPremium);
                    }
                }
            }

            // Premium status feeds the rate decision and translation, so both are refreshed on
            // every mode change.
            RaisePropertyChanged(nameof(IsRateEnabled));

            InitializeTranslation();
        }
        
        public void InitializeTranslation()
        {
            Document?.InitializeTranslation();
        }
        
        private void TestGlobalExceptionHandler()
        {
            throw new ServerUnavailableException("This is just for test!");
        }

        private void UnsubscribeEvents(OfficeDocumentViewModel document)
        {
            if (document != null)
            {
                document.PropertyChanged -= DocumentPropertyChanged;
                document.DocumentOpened -= Document_DocumentOpened;
            }
        }

        private void DocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnDocumentPropertyChanged(e);
        }

        /// <summary>
        /// Maps document property names to the wrapper properties that depend on them. Overrides
        /// should call this base method to keep these notifications flowing.
        /// </summary>
        protected virtual void OnDocumentPropertyChanged(PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(OfficeDocumentViewModel.RestartCommandLine):
                    RaisePropertyChanged(nameof(RestartCommandLine));
                    break;
                case nameof(OfficeDocumentViewModel.Title):
                    RaisePropertyChanged(nameof(DocumentTitle));
                    break;
                case nameof(OfficeDocumentViewModel.IsDriveFile):
                    RaisePropertyChanged(nameof(IsTelreZoDocument));
                    break;
                case nameof(OfficeDocumentViewModel.IsModified):
                    RaisePropertyChanged(nameof(IsDocumentModified));
                    break;
                case nameof(OfficeDocumentViewModel.IsReadOnly):
                case nameof(OfficeDocumentViewModel.IsCreatedInThisSession):
                    // Runs synchronously on the main dispatcher and re-reads Document there,
                    // because the document may have been replaced or cleared by the time the call
                    // runs.
                    mainDispatcher.Invoke<object>(() =>
                    {
                        if (Document != null)
                        {
                            applicationModeService.UpdateDocumentIsReadOnly(Document.IsReadOnly);
                            applicationModeService.UpdateIsDocumentCreatedInThisSession(Document.IsCreatedInThisSession);
                        }
                    });
                    break;
            }
        }

        private void SubscribeEvents(OfficeDocumentViewModel document)
        {
            if (document != null)
            {
                document.PropertyChanged += DocumentPropertyChanged;
                document.DocumentOpened += Document_DocumentOpened;
            }
        }

        /// <summary>
        /// Re-raises the event with this view model as sender, then reports the first open of this
        /// content type without awaiting, logging failures.
        /// </summary>
        private void Document_DocumentOpened(object sender, QuareFen.Wpf.DocumentOpenedEventArgs e)
        {
            DocumentOpened?.Invoke(this, e);
            fileFirstOpenEventSender.ReportIfFirstAsync(Document?.RealContentType).Forget(logger);
        }

        /// <summary>
        /// Key handler for view mode. When the configuration asks for sign-in to edit, a typing key
        /// opens the sign-in-to-edit dialog.
        /// </summary>
        private void OpenSignInToEditDialog(EventToCommandArgs args)
        {
            KeyEventArgs keyEventArgs = args.EventArgs as KeyEventArgs;

            // Nothing is offered when editing is restricted by the view mode itself.
            if (ApplicationMode.ViewMode.IsEditingRestricted)
            {
                return;
            }

            // Ctrl+C and Ctrl+W pass through; the exact Control modifier is required, so
            // Ctrl+Shift+C still counts as typing.
            if (keyEventArgs.Key == Key.C || keyEventArgs.Key == Key.W)
            {
                if (Keyboard.Modifiers == ModifierKeys.Control)
                {
                    return;
                }
            }

            IViewModeConfiguration viewModeConfiguration = viewModeConfigProvider.GetViewModeConfig();

            // D0..Z covers the digit and letter keys, and NumPad0..Divide covers the number pad
            // digits and operators; Space and Back also count as editing attempts.
            if (ApplicationMode.ViewMode.IsUserViewMode
                && viewModeConfiguration.SignInToEdit
                && viewModeConfiguration.IsSignInToEditDialogEnabled
                && ((keyEventArgs.Key >= Key.D0 && keyEventArgs.Key <= Key.Z) ||
                     (keyEventArgs.Key >= Key.NumPad0 && keyEventArgs.Key <= Key.Divide) ||
                     keyEventArgs.Key == Key.Space || keyEventArgs.Key == Key.Back))
            {
                dialogService.ShowSignInToEditDialog(res =>
                {
                    // Only a result that asks to go to sign-in opens the login dialog, tagged with
                    // this dialog as its source.
                    if (res is SignInToEditDialogResult { GoToSignIn: true })
                    {
                        LoginDialogParameters parameters = new LoginDialogParameters("SignInToEditDialog");

                        dialogService.ShowLoginDialog(parameters);
                    }
                });
            }
        }
        
        private bool disposed;
        
        /// <summary>
        /// Registers the application for restart when the session ends with the close-app flag and
        /// the current document has unsaved changes; other session ends do nothing.
        /// </summary>
        private void SessionEndTracker_EndSessionMessageReceived(object sender, EndSessionMessageEventArgs e)
        {
            if (e.SessionEnding && e.EndSessionFlags.HasFlag(EndSessionFlags.ENDSESSION_CLOSEAPP))
            {
                if (Document?.IsModified ?? false)
                {
                    applicationRestartRegister.Register();
                    logger.LogInfo("Registered application for restart.");
                }
            }
        }
        
        private IDeploymentContext deploymentContext;
        
        private IThemesManager themeManager;
        private bool showExpandedMobilePromo;
        private bool gotItClicked;
        private bool isBusy;
        private bool startupFinished;

        /// <summary>
        /// Theme changes made at startup are not tracked, only later ones.
        /// </summary>
        private void ThemeManagerApplicationThemeApplied(object sender, ApplicationThemeAppliedEventArgs e)
        {
            if (e.ThemeChangeSource != ThemeChangeTrigger.Startup)
            {
                gA4Analytics.TrackApplicationThemeApplied(e.ApplicationTheme, e.UserPreferenceThemeMode, e.ThemeChangeSource);
            }
        }

        /// <summary>
        /// Document theme changes caused by opening a document are not tracked.
        /// </summary>
        private void ThemeManagerDocumentThemeApplied(object sender, DocumentThemeAppliedEventArgs e)
        {
            if (e.ThemeChangeSource != DocumentThemeChangeTrigger.OpenDocument)
            {
                gA4Analytics.TrackDocumentThemeApplied(e.DocumentTheme, e.ApplicationTheme, e.ThemeChangeSource);
            }
        }

        /// <summary>
        /// Cancellation and server-unavailable errors are expected outcomes and are not sent as
        /// exceptions; all others are.
        /// </summary>
        private void SendCriticalSaveExceptionTelemetry(string context, Exception ex)
        {
            if (!(ex is OperationCanceledException) && !(ex is ServerUnavailableException))
            {
                telemetry.SendException(context, ex, null, null);
            }
        }

        /// <summary>
        /// Records the folder of the given path, for example C:\a\b.docx gives C:\a. A new storage
        /// is obtained from the factory on each call.
        /// </summary>
        private void AddFolderToRecentsCore(string filePath)
        {
            var folder = Path.GetDirectoryName(filePath);
            var recentFoldersStorage = recentFoldersStorageFactory();
            recentFoldersStorage.AddOrUpdateRecentFolder(folder);
        }

        /// <summary>
        /// Opens the backstage at its "New" item, where templates are listed.
        /// </summary>
        private void OpenTemplates()
        {
            OnRequestShowBackStage("New");
        }

        protected virtual void OnRequestShowBackStage(string fileMenuItemId)
        {
            RequestShowBackStage?.Invoke(fileMenuItemId);
        }

        private void OpenInfoDialog()
        {
            dialogService.ShowFileInfoDialog();
        }

        private bool CanExecuteOpenInfo()
        {
            return HasDocument;
        }

        private void OpenSettingsDialog()
        {
            dialogService.ShowSettingsDialog();
        }

        private IViewModeConfigurationProvider viewModeConfigProvider;

        /// <summary>
        /// Tracks a page view only when the command parameter equals PrintSourceTitleBar; any other
        /// source opens the dialog without tracking.
        /// </summary>
        protected virtual void OpenPrintDialog(object source)
        {
            if (Equals(PrintSourceTitleBar, source))
            {
                gA4Analytics.TrackPageView(pageName: "TitleBar/Print");
            }

            dialogService.ShowPrintDialog();
        }

        /// <summary>
        /// Printing also needs a current file, so a document without one keeps the command
        /// disabled.
        /// </summary>
        protected virtual bool CanExecuteOpenPrint(object source)
        {
            return HasDocument && (Document?.HasCurrentFile ?? false) && !IsBusy;
        }

        /// <summary>
        /// Sets the recents filter before loading so the load returns only office-suite entries.
        /// </summary>
        private async void LoadRecentFiles()
        {
            RecentFilesViewModel.SetFilter(RecentsType.OfficeSuite);
            await RecentFilesViewModel.LoadAsync();
        }

        /// <summary>
        /// Virtual so a subclass can replace how the file menu is opened; the default raises
        /// RequestShowFileMenu.
        /// </summary>
        protected virtual void OpenFileMenu()
        {
            OnRequestShowFileMenu();
        }

        protected virtual void OnRequestShowFileMenu()
        {
            RequestShowFileMenu?.Invoke();
        }

        /// <summary>
        /// Raises RequestCloseBackStage for listeners; subclasses call or override it.
        /// </summary>
        protected virtual void OnRequestCloseBackStage()
        {
            RequestCloseBackStage?.Invoke();
        }
    }
}
