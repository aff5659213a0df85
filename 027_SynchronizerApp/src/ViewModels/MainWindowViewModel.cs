/*
 * Drives the main window and tray icon of a desktop sync client. At startup it restores the user's
 * sync folder from saved account info, or leaves the app unconfigured until setup runs. InitCore
 * builds the MainSyncFolder and recent-files view model and starts syncing unless the saved
 * settings say it is paused. Start, pause, clean-up and root-folder moves queue the sync folder's
 * Start and Stop calls on a single-thread task scheduler. Sync-folder, account and interprocess
 * events are passed to the UI dispatcher before they touch bound properties. The starting, pausing
 * and logoutUnderway flags and the open-window fields are shared state that gate commands and
 * cause some events to be ignored.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Wpf;
using MiraLor.Localization;
using OfficeSuite.BrivoVia.Exceptions;
using Prism.Commands;
using Prism.Mvvm;
using Synchronizer.Common.EventArguments;
using Synchronizer.Common.Events;
using Synchronizer.Core;
using Synchronizer.Core.Enums;
using Synchronizer.Core.EventArguments;
using Synchronizer.Core.Exceptions;
using Synchronizer.Core.Synchronization;
using Synchronizer.Core.Threading;
using Synchronizer.FileSystem;
using Synchronizer.Storage;
using Synchronizer.Storage.Contracts;
using Synchronizer.Storage.Data;
using Synchronizer.WCF.Services;
using Synchronizer.WindowsIntegration.FileExplorer;
using SynchronizerApp.Activity;
using SynchronizerApp.Dialogs.DialogParameters;
using SynchronizerApp.Dialogs.DialogResults;
using SynchronizerApp.DialogServices;
using SynchronizerApp.Extensions;
using SynchronizerApp.InterprocessCommunication;
using SynchronizerApp.Messages;
using SynchronizerApp.Services;
using SynchronizerApp.SystemRegistry;
using SynchronizerApp.Windows;
using SynchronizerApp.Windows.Login;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using IWebUrlBuilder = MiraLor.Cloud.IWebUrlBuilder;
using Mover = Synchronizer.Core.Mover;

namespace SynchronizerApp.ViewModels
{
    /// <summary>
    /// Creates and owns the NotifyIcon, the TimeNotifier and the SingleSign instance, and releases
    /// those three in Dispose(bool); all other collaborators are injected.
    /// </summary>
    public class MainWindowViewModel : BindableBase, IWidgetAware, IDisposable
    {
        /// <summary>
        /// Serves both as the tray tooltip text and as the folder name appended to the parent
        /// folder the user picks when moving the root.
        /// </summary>
        private const string ApplicationTitle = "TelreZo";

        protected readonly IDialogService dialogService;
        /// <summary>
        /// Holds the open Go Premium window, or null when none is open; ShowGoPremium uses it to
        /// bring an existing window forward instead of opening a second one, and sign-out closes
        /// it.
        /// </summary>
        protected IWindow goPremiumWindow;
        private readonly IFileSystemFacade fileSystem;
        private readonly MiraLor.BrivoVia.BrivoVia brivoVia;
        /// <summary>
        /// Both factories take the sync user, so each InitCore call builds a fresh MainSyncFolder
        /// and recent-files view model bound to that user's root path and credentials.
        /// </summary>
        private readonly Func<ISyncUser, MainSyncFolder> mainSyncFolderFactory;
        private readonly Func<ISyncUser, RecentFilesViewModel> recentFilesViewModelFactory;
        /// <summary>
        /// Performs root-folder moves for PerformMove; the constructor republishes its Progress
        /// event as MoveRootFolderProgressEvent.
        /// </summary>
        private readonly Mover mover;
        private readonly ISettingsRepository settingsRepository;
        private readonly OfficeSuite.BrivoVia.Contracts.IFiles files;
        private readonly IAccountInfoRepository accountInfoRepository;
        private readonly IDispatcher mainDispatcher;
        private readonly IWebUrlBuilder webUrlBuilder;
        /// <summary>
        /// Opens folders, executables and URLs with their associated application; its failures
        /// surface as exceptions that callers turn into error notifications.
        /// </summary>
        private readonly AsyncProcessStarter processStarter;
        private readonly IPendingNodeRepository pendingNodeRepository;
        private readonly ICloudStorageRepository cloudStorageRepository;
        private readonly IDBCleaner dbCleaner;
        private readonly IFolderCustomSettings folderCustomSettings;
        private readonly SynchronizerApp.Web.ISynchronizerUrlBuilder urlBuilder;
        private readonly MiraLor.Controls.Dialogs.PersonalPromo.IPersonalPromoConfigProvider personalPromoConfigProvider;
        private readonly MiraLor.TagManager.Providers.ABTests.IABTestGroup abTestGroupProvider;
        private readonly MiraLor.TagManager.Providers.InApps.IFeaturedInApp featuredInApp;
        private readonly MiraLor.Controls.Dialogs.Trial.TrialAvailability.ITrialAvailability trialAvailability;
        private readonly MiraLor.Utils.Analytics.IAnalytics analytics;
        private readonly IEventPublisher eventPublisher;
        private readonly Synchronizer.Common.ReservedNames.IReservedFileSystemNames reservedFileSystemNames;
        private readonly ILogger logger;
        private readonly MiraLor.Help.HelpCenter helpCenter;
        private readonly NotifyIcon notifyIcon;
        private readonly MiraLor.TagManager.Providers.AppLinks.ICartLinksConfigProvider linksService;
        private readonly ExplorerIntegration explorerIntegration;
        private readonly FileShareService fileShare;
        private readonly DelegateCommand signOutCommand;
        /// <summary>
        /// Raises DayChanged for keep-alive analytics; it is started only in InitCore, so an
        /// unconfigured app sends no keep-alive events.
        /// </summary>
        private readonly TimeNotifier timeNotifier;
        private readonly MiraLor.SingleSign.SingleSign singleSign;
        /// <summary>
        /// Receives activate, close and open-folder requests from other processes; it starts
        /// listening in the constructor and is disposed at the start of Exit.
        /// </summary>
        private readonly InterprocessRequest interprocessRequest;

        /// <summary>
        /// Null until InitCore first runs, and CleanUp treats null as nothing to stop; CleanUp and
        /// PauseCore stop it but leave the field assigned.
        /// </summary>
        private MainSyncFolder mainSyncFolder;
        private RecentFilesViewModel recentFilesViewModel;
        private UserProfileViewModel userProfileViewModel;
        /// <summary>
        /// Set after the manage-account page is opened, so the next activation or preferences close
        /// refreshes login and purchase data once.
        /// </summary>
        private bool shouldRefreshUser = false;
        private ISyncUser syncUser;
        private SyncStatus syncStatus;
        private IReadOnlyList<string> pendingFileNames;
        private CloudSpace cloudSpace;
        private bool syncStarted;
        private bool isConfigured;
        /// <summary>
        /// True for the whole of SingOutCore, so BrivoViaUserInfoChanged ignores the user change
        /// the logout itself produces.
        /// </summary>
        private bool logoutUnderway;
        private bool suspendSyncEnabled;
        private IWindow preferenceWindow;
        private IWindow setupDriveWindow;
        private IWindow paymentWindow;
        /// <summary>
        /// Every Start, Stop and SetSuspended call on mainSyncFolder is queued here, so they run
        /// one at a time in the order queued and never on the UI thread.
        /// </summary>
        private SingleThreadTaskScheduler syncTaskScheduler;
        /// <summary>
        /// starting and pausing are true while a start or stop is in flight; CanExecuteStart and
        /// CanExecutePause read them to block overlapping transitions.
        /// </summary>
        private bool starting;
        private bool pausing;
        /// <summary>
        /// True while UpdateUsedCloudSpace is running; CanExecuteUpdateUsedCloudSpace returns its
        /// negation.
        /// </summary>
        private bool cloudSpaceCalculating;
        /// <summary>
        /// Both subscriptions exist only while the preferences window is open; its close callback
        /// disposes them.
        /// </summary>
        private IDisposable manageAccountRequestedSubscription;
        private IDisposable moveRootFolderRequestedSubscription;
        private bool isUpgradeAvailable;
        private ServicesHost serviceHost;
        /// <summary>
        /// Guards ShowPreferencesWindow against being entered again while it is building the window
        /// and subscribing.
        /// </summary>
        private bool showingPreferencesWindow;

        /// <summary>
        /// RequestShowCore invokes this without a null check, so the view must attach a handler
        /// before Init or any event that can show the window.
        /// </summary>
        public event Action RequestShow;

        private DelegateCommand<string> upgradeCommand;
        private bool disposed;

        /// <summary>
        /// Only wires things up: it stores dependencies, creates the owned helpers and commands,
        /// subscribes to events and starts interprocess listening. No sync runs until Init.
        /// </summary>
        public MainWindowViewModel(

            IFileSystemFacade fileSystem,
            MiraLor.BrivoVia.BrivoVia brivoVia,
            Func<ISyncUser, MainSyncFolder> mainSyncFolderFactory,
            Func<ISyncUser, RecentFilesViewModel> recentFilesViewModelFactory,
            OfficeSuite.BrivoVia.Contracts.IFiles files,
            Mover mover,
            ISettingsRepository settingsRepository,
            IAccountInfoRepository accountInfoRepository,
            IDispatcher mainDispatcher,
            IDialogService dialogService,
            AsyncProcessStarter processStarter,
            SingleThreadTaskScheduler syncTaskScheduler,
            IPendingNodeRepository pendingNodeRepository,
            ICloudStorageRepository cloudStorageRepository,
            IDBCleaner dbCleaner,
            MiraLor.AppMode.ApplicationMode appMode,
            IFolderCustomSettings folderCustomSettings,
            IWebUrlBuilder webUrlBuilder,
            MiraLor.Controls.Dialogs.Trial.TrialAvailability.ITrialAvailability trialAvailability,
            MiraLor.Utils.Analytics.IAnalytics analytics,
            IEventPublisher eventPublisher,
            ILogger logger,
            ServicesHost serviceHost,
            MiraLor.Help.HelpCenter helpCenter,
            MiraLor.TagManager.Providers.AppLinks.ICartLinksConfigProvider appLinksService,
            FileShareService fileShare,
            Func<MiraLor.SingleSign.SingleSign> singleSignFactory,
            SynchronizerApp.Web.ISynchronizerUrlBuilder synchronizerUrlBuilder,
            MiraLor.Controls.Dialogs.PersonalPromo.IPersonalPromoConfigProvider personalPromoConfigProvider,
            MiraLor.TagManager.Providers.ABTests.IABTestGroup abTestGroupProvider,
            MiraLor.TagManager.Providers.InApps.IFeaturedInApp featuredInApp)
        {
            this.fileSystem = fileSystem;
            this.mainSyncFolderFactory = mainSyncFolderFactory;
            this.recentFilesViewModelFactory = recentFilesViewModelFactory;
            this.brivoVia = brivoVia;
            this.files = files;
            this.settingsRepository = settingsRepository;
            this.accountInfoRepository = accountInfoRepository;
            this.mainDispatcher = mainDispatcher;
            this.dialogService = dialogService;
            this.webUrlBuilder = webUrlBuilder;
            this.processStarter = processStarter;
            this.AppMode = appMode;
            this.logger = logger;
            this.mover = mover;
            this.pendingNodeRepository = pendingNodeRepository;
            this.cloudStorageRepository = cloudStorageRepository;
            this.dbCleaner = dbCleaner;
            this.folderCustomSettings = folderCustomSettings;
            this.urlBuilder = synchronizerUrlBuilder;
            this.personalPromoConfigProvider = personalPromoConfigProvider;
            this.abTestGroupProvider = abTestGroupProvider;
            this.featuredInApp = featuredInApp;
            this.trialAvailability = trialAvailability;
            this.analytics = analytics;
            this.eventPublisher = eventPublisher;
            this.serviceHost = serviceHost;
            this.helpCenter = helpCenter;
            this.linksService = appLinksService;
            this.fileShare = fileShare;
            // The factory is called once, and the resulting instance lives until Dispose.
            this.singleSign = singleSignFactory();

            // Supplies the names that are ignored when Init checks whether a replaced root folder
            // is empty.
            reservedFileSystemNames = new Synchronizer.Core.ReservedNames.ReservedFileSystemNames();

            explorerIntegration = new ExplorerIntegration(logger);

            timeNotifier = new TimeNotifier();
            timeNotifier.DayChanged += TimeNotifierDayChanged;

            notifyIcon = new NotifyIcon();

            // ObservesProperty makes Prism re-query CanExecute whenever IsConfigured raises
            // PropertyChanged; Start and Pause observe SynchronizerStarted the same way.
            signOutCommand = new DelegateCommand(SignOut, CanExecuteSignOut)
                .ObservesProperty(() => IsConfigured);
            ExitCommand = new DelegateCommand(Exit);
            StartCommand = new DelegateCommand<string>(Start, CanExecuteStart)
                .ObservesProperty(() => SynchronizerStarted);
            PauseCommand = new DelegateCommand<string>(Pause, CanExecutePause)
                .ObservesProperty(() => SynchronizerStarted);
            OpenNewDocumentCommand = new DelegateCommand(OpenNewDocument);
            OpenNewSpreadsheetCommand = new DelegateCommand(OpenNewSpreadsheet);
            OpenNewPresentationCommand = new DelegateCommand(OpenNewPresentation);
            OpenWebDriveCommand = new DelegateCommand(OpenWebDrive, CanExecuteOpenWebDrive)
                .ObservesProperty(() => IsConfigured);
            OpenFileExplorerCommand = new DelegateCommand(OpenFileExplorer, CanExecuteOpenFileExplorer)
                .ObservesProperty(() => IsConfigured);
            PreferencesCommand = new DelegateCommand(ShowPreferencesWindow);
            HelpCenterCommand = new DelegateCommand(ShowHelpCenter);
            // Observes no property, so its CanExecute is re-read only when the UI or
            // CommandManager asks for it.
            UpdateCloudSpaceCommand = new DelegateCommand(UpdateUsedCloudSpace, CanExecuteUpdateUsedCloudSpace);
            SetupCommand = new DelegateCommand(Setup);
            upgradeCommand = new DelegateCommand<string>(Upgrade);
            ActivatedCommand = new DelegateCommand(Activated);
            OptionsOpenedCommand = new DelegateCommand(OptionsOpened);


            // Both handlers marshal their work to mainDispatcher, so these events may be raised
            // from any thread.
            this.brivoVia.UserInfoChanged += BrivoViaUserInfoChanged;
            this.brivoVia.SingleSignedIn += BrivoViaSingleSignedIn;
            this.syncTaskScheduler = syncTaskScheduler;

            interprocessRequest = new InterprocessRequest();
            interprocessRequest.ActivateRequested += InterprocessRequestActivateRequested;
            interprocessRequest.CloseRequested += InterprocessRequestCloseRequested;
            interprocessRequest.ActivateOrOpenSyncFolderRequested += InterprocessRequestActivateOrOpenSyncFolderRequested;
            // The three handlers are attached before listening starts, so a request that arrives
            // immediately already has a handler.
            interprocessRequest.StartListening();

            // Defaults to true here; the protected setter lets subclasses change it.
            IsUpgradeAvailable = true;

            SetupNotifyIcon();

            // The handler runs on whatever thread the mover raises Progress on and only publishes
            // the current/total pair; subscribers have to handle any thread switching.
            mover.Progress += (sender, args) =>
            {
                MoveRootFolderProgressEvent evt = new MoveRootFolderProgressEvent(args.Current, args.Total);
                eventPublisher.Publish(evt);
            };
        }

        public ICommand ExitCommand { get; }

        public ICommand SignOutCommand => signOutCommand;

        public ICommand StartCommand { get; }

        public ICommand PauseCommand { get; }

        public ICommand ManualPartialSyncCommand { get; }

        public ICommand OpenNewDocumentCommand { get; }

        public ICommand OpenNewSpreadsheetCommand { get; }

        public ICommand OpenNewPresentationCommand { get; }

        public ICommand OpenWebDriveCommand { get; }

        public ICommand OpenFileExplorerCommand { get; }

        public ICommand PreferencesCommand { get; }

        public ICommand HelpCenterCommand { get; }

        public ICommand UpdateCloudSpaceCommand { get; }

        public ICommand SetupCommand { get; }

        /// <summary>
        /// Virtual so subclasses can swap the upgrade behaviour; the preferences callback executes
        /// it with "Preferences" as the clicked-by source.
        /// </summary>
        public virtual ICommand UpgradeCommand => upgradeCommand;

        public ICommand ActivatedCommand { get; }

        public ICommand OptionsOpenedCommand { get; }

        public RecentFilesViewModel RecentFilesViewModel
        {
            get => recentFilesViewModel;
            private set => SetProperty(ref recentFilesViewModel, value);
        }

        public SyncStatus SyncStatus
        {
            get => syncStatus;
            // The equality check keeps UpdateTrayIcon from reloading the icon when the same status
            // is assigned again.
            private set
            {
                if (syncStatus != value)
                {
                    SetProperty(ref syncStatus, value);
                    UpdateTrayIcon();
                }
            }
        }

        public IReadOnlyList<string> PendingFileNames
        {
            get => pendingFileNames;
            private set => SetProperty(ref pendingFileNames, value);
        }

        public UserProfileViewModel UserProfileViewModel
        {
            get => userProfileViewModel;
            private set => SetProperty(ref userProfileViewModel, value);
        }

        public CloudSpace CloudSpace
        {
            get => cloudSpace;
            // CloudSpaceLoaded is derived from CloudSpace, so its change notification is raised
            // here by hand.
            private set
            {
                SetProperty(ref cloudSpace, value);
                RaisePropertyChanged(nameof(CloudSpaceLoaded));
            }
        }

        public bool SynchronizerStarted
        {
            get => syncStarted;
            // As with SyncStatus, the tray icon is updated only on a real change. The Start and
            // Pause commands observe this property to refresh their enabled state.
            private set
            {
                if (syncStarted != value)
                {
                    SetProperty(ref syncStarted, value);
                    UpdateTrayIcon();
                }
            }
        }

        public bool IsConfigured
        {
            get => isConfigured;
            private set => SetProperty(ref isConfigured, value);
        }

        public bool SuspendSyncEnabled
        {
            get => suspendSyncEnabled;
            // The change is queued on the sync scheduler and not awaited. The lambda dereferences
            // mainSyncFolder, so it must not be set to a new value before InitCore has run.
            // StartCore resets it to false before each start.
            set
            {
                if (suspendSyncEnabled != value)
                {
                    SetProperty(ref suspendSyncEnabled, value);
                    InvokeOnSyncScheduler(() => mainSyncFolder.SetSuspended(suspendSyncEnabled));
                }
            }
        }

        public MiraLor.AppMode.ApplicationMode AppMode { get; }

        /// <summary>
        /// Read from static configuration on every access, not cached.
        /// </summary>
        public bool AutomationTestModeEnabled => MiraLor.AppConfiguration.AutomationTestModeEnabled;

        public bool IsUpgradeAvailable
        {
            get => isUpgradeAvailable;
            protected set => SetProperty(ref isUpgradeAvailable, value);
        }

        public bool CloudSpaceLoaded => CloudSpace != null;

        /// <summary>
        /// Pulsed true and then false in RequestShowCore, so a bound view sees a change even though
        /// the value ends up false.
        /// </summary>
        public bool AutomaticallySignedIn
        {
            get => automaticallySignedIn;
            private set => SetProperty(ref automaticallySignedIn, value);
        }

        protected ISyncUser SyncUser
        {
            get => syncUser;
            // Keeps the file-share service's user in step with this class, so every assignment,
            // including the one in InitCore, reaches both.
            set
            {
                syncUser = value;
                fileShare.SyncUser = value;
            }
        }

        /// <summary>
        /// The saved folder is reused only when a user is logged in, the saved info is reliable and
        /// its account matches. The index-node check tells a folder that was replaced at the same
        /// path apart from the original. Example: if the folder was deleted and recreated empty,
        /// the node differs and the directory is empty, so the database is cleaned, the new node is
        /// saved and init continues. A replaced folder with content only gets a notice.
        /// </summary>
        public async Task Init(bool startSilent)
        {
            // Completes before the saved account info and the current user are read below.
            await singleSign.Manage();

            var lastKnownInfo = accountInfoRepository.Read();
            var user = brivoVia.User;

            if (user.IsLogged && CanReuseLastKnownDirectory(lastKnownInfo, user.Account))
            {
                try
                {
                    if (fileSystem.DirectoryExists(lastKnownInfo.Path))
                    {
                        FileInformation info = fileSystem.GetFileInformationByPath(lastKnownInfo.Path, true);
                        // Same path and same index node means the folder is the one recorded
                        // earlier, so init proceeds directly.
                        if (info.IndexNode == lastKnownInfo.IndexNode)
                        {
                            SyncUser syncUser = new SyncUser(user.Account, user.Token, user.Name, lastKnownInfo.Path);
                            await TryInit(syncUser);
                        }
                        else if (fileSystem.IsDirectoryEmpty(lastKnownInfo.Path, reservedFileSystemNames.Names))
                        {
                            // The database is cleared before the new index node is saved, so
                            // syncing restarts against the empty folder with no stored state.
                            dbCleaner.Clean();

                            lastKnownInfo.IndexNode = info.IndexNode;
                            accountInfoRepository.Write(lastKnownInfo);

                            SyncUser syncUser = new SyncUser(user.Account, user.Token, user.Name, lastKnownInfo.Path);
                            await TryInit(syncUser);
                        }
                        else
                        {
                            // The app is left unconfigured, so the user can recover through Setup
                            // or Preferences.
                            dialogService.ShowInfoNotification(OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_SyncFolderCorruptedMessage"), OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_SyncFolderCorruptedTitle"));
                            RequestShowCore();
                        }
                    }
                    else
                    {
                        HandleMissingRootFolder(lastKnownInfo.Path);
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    await NoAccessToRootFolder(lastKnownInfo.Path);
                }
            }
            else
            {
                // Creates a profile view model only when no account info is saved; otherwise the
                // profile is left as it is.
                UpdateUserProfileViewModel(user);

                if (!startSilent)
                {
                    RequestShowCore();
                }
            }

            // Runs on every path, so the tray icon reflects whether configuration succeeded.
            UpdateTrayIcon();
        }

        /// <summary>
        /// Analytics are tracked even when the app is not configured and nothing was opened.
        /// </summary>
        public async void OpenFileExplorer()
        {
            await OpenSyncRoot();
            analytics.TrackDriveOpenFileExplorer();
        }

        public async Task OpenSyncRoot()
        {
            // Does nothing while unconfigured, because SyncUser is not yet set. Any failure to
            // open the folder is reported with its path and not rethrown.
            if (IsConfigured)
            {
                try
                {
                    await processStarter.OpenFileUsingAssociatedApplication(SyncUser.RootPath);
                }
                catch
                {
                    string messageText = string.Format(OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_SyncFolderOpenFailed"), SyncUser.RootPath);
                    dialogService.ShowErrorNotification(messageText, OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_MessageBoxTitle"));
                }
            }
        }

        public void OnShown()
        {
            eventPublisher.Publish(new MainWindowVisibleEvent(true));
        }

        public void OnHidden()
        {
            eventPublisher.Publish(new MainWindowVisibleEvent(false));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag makes repeated calls no-ops. The class has no finalizer, so disposing
        /// is false only if a subclass passes it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                notifyIcon?.Dispose();
                timeNotifier.Dispose();
                singleSign.Dispose();
            }

            disposed = true;
        }

        /// <summary>
        /// Builds an account-management URL from the sync user's account and token and opens it
        /// with Process.Start. It then flags the user for refresh on the next activation or
        /// preferences close. Any failure, including a null SyncUser, is logged and shown as a
        /// generic error. Analytics are sent only in non-premium mode.
        /// </summary>
        protected async Task ManageAccount()
        {
            try
            {
                if (!AppMode.IsPremium)
                {
                    analytics.TrackManageAccount(MiraLor.BrivoVia.BrivoVia.Instance.CurrentUser.IsLogged);
                }

                Process manageAccount = Process.Start(await urlBuilder.BuildManageAccountUrl(SyncUser.User.Account, SyncUser.User.Token, CancellationToken.None));
                shouldRefreshUser = true;
            }
            catch (Exception ex)
            {
                logger.LogError("Manage account failed", ex);
                dialogService.ShowErrorNotification(OfficeSuite.Localization.LocalizersRegistry.Localize("OSM_GenericErrorMessage"), OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_MessageBoxTitle"));
            }
        }

        /// <summary>
        /// The order matters: creating the directory can throw the access or not-found errors that
        /// TryInit handles, before any state changes. IsConfigured and SyncUser are set before the
        /// sync components are built from that user. The services host is started only once, and
        /// the startup date is recorded last.
        /// </summary>
        protected virtual async Task InitCore(ISyncUser syncUser)
        {
            fileSystem.CreateDirectory(syncUser.RootPath);
            IsConfigured = true;
            SyncUser = syncUser;

            folderCustomSettings.SetRootFolderIcon(syncUser.RootPath);

            mainSyncFolder = mainSyncFolderFactory(syncUser);
            RecentFilesViewModel = recentFilesViewModelFactory(syncUser);
            UserProfileViewModel = new UserProfileViewModel(brivoVia.CurrentUser.Name, brivoVia.CurrentUser.CurrentAlias, brivoVia.CurrentUser.ProfileImageUrl);

            // A stored false and a null (never stored) both start syncing; only an explicit true
            // keeps the folder paused.
            bool? syncPaused = settingsRepository.GetSyncPaused();

            if (syncPaused != true)
                await StartCore();
            else
                SyncStatus = SyncStatus.Paused;

            // Re-initialising after a move or a new setup leaves an already started host alone.
            if (!serviceHost.Started)
                serviceHost.Start();

            timeNotifier.Start();

            new MiraLor.Utils.QuarefenRegistries().TryWriteStartupDate(DateTime.UtcNow);
        }

        /// <summary>
        /// A device-limited account goes to the account-management page instead of the Go Premium
        /// dialog.
        /// </summary>
        private async void Upgrade(string clickedBy)
        {
            if (AppMode.IsRestrictedByDeviceLimit)
            {
                await ManageAccount();
                return;
            }

            ShowGoPremium(clickedBy);
        }

        /// <summary>
        /// Sync is stopped before the question is asked, because answering No exits the app.
        /// </summary>
        private async Task NoAccessToRootFolder(string path)
        {
            await CleanUp();

            string message = string.Format(OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_NoAccessToRootFolderQuestion"), path);
            HandleInvalidRoot(message);
        }

        /// <summary>
        /// Turns the two expected folder failures from InitCore into user questions. Any other
        /// exception propagates to the caller.
        /// </summary>
        private async Task TryInit(ISyncUser syncUser)
        {
            try
            {
                await InitCore(syncUser);
            }
            catch (UnauthorizedAccessException)
            {
                await NoAccessToRootFolder(syncUser.RootPath);
            }
            catch (DirectoryNotFoundException) //just in case something bad happens after checking IsDirectoryEmpty
            {
                HandleMissingRootFolder(syncUser.RootPath);
            }
        }

        private void HandleMissingRootFolder(string rootPath)
        {
            // The message is formatted with the user's current alias and the missing path.
            string message =  string.Format(OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_MissingRootFolderQuestion"), brivoVia.CurrentUser.CurrentAlias, rootPath);
            HandleInvalidRoot(message);
        }

        private async Task RefreshUserIfNeeded()
        {
            // The flag is cleared before the awaits, so a second call while the refresh runs does
            // nothing. A failed refresh is only logged and is not retried.
            if (shouldRefreshUser)
            {
                shouldRefreshUser = false;
                try
                {
                    await brivoVia.RefreshLogin();
                    await brivoVia.RefreshPurchase();
                }
                catch (Exception ex)
                {
                    logger.LogError("Refresh user failed.", ex);
                }
            }
        }

        /// <summary>
        /// Interprocess listening is stopped first, then sync is stopped, which also saves the
        /// paused setting, before the application shuts down.
        /// </summary>
        private async void Exit()
        {
            interprocessRequest.Dispose();
            await CleanUp();
            System.Windows.Application.Current.Shutdown();
            analytics.TrackDriveExit(MiraLor.BrivoVia.BrivoVia.Instance.CurrentUser.IsLogged);
        }

        private async void SignOut()
        {
            await SingOutCore();
        }

        /// <summary>
        /// Sign-out logic that sign-out paths await. The finally block clears logoutUnderway even
        /// if clean-up or logout throws. IsConfigured becomes false only when TryLogout reports
        /// success, but the four related windows are closed either way.
        /// </summary>
        private async Task SingOutCore()
        {
            try
            {
                logoutUnderway = true;
                shouldRefreshUser = false;
                await CleanUp();
                // Syncing is stopped before the session is ended, so no sync work runs with a
                // token that is about to become invalid. Once signed out, the folder can be set up again.
                if (await brivoVia.TryLogout())
                {
                    IsConfigured = false;
                }

                // Close belonging windows
                goPremiumWindow?.Close();
                paymentWindow?.Close();
                preferenceWindow?.Close();
                setupDriveWindow?.Close();
            }
            finally
            {
                logoutUnderway = false;
            }
        }

        /// <summary>
        /// Same sequence as PauseCore, except that it returns early when InitCore never ran. It
        /// sets pausing for the duration, which disables Start and Pause, and saves the paused
        /// state.
        /// </summary>
        private async Task CleanUp()
        {
            // Nothing was set up (no sync folder yet): there is no sync to stop.
            if (mainSyncFolder == null)
            {
                return;
            }

            pausing = true;
            UnsubscribeMainSyncFolderEvents();

            // After this point there will be no more notifications concerning the changes in the drive
            // so the main ViewModel should be updated manually
            // Nevertheless the synchronization facility (MainSyncFolder) might still execute some lengthy operations
            mainSyncFolder.RequestCancel();

            // Queueing action in SynchronizerTaskScheduler that will stop mainSyncFolder at last step
            await InvokeOnSyncScheduler(mainSyncFolder.Stop);

            settingsRepository.SetSyncPaused(true);
            SynchronizerStarted = false;
            SyncStatus = SyncStatus.Paused;
            pausing = false;
        }

        /// <summary>
        /// Must remove exactly the eight handlers SubscribeMainSyncFolderEvents adds. StartCore
        /// subscribes on every start, so a handler left out here would fire twice after a pause and
        /// a resume.
        /// </summary>
        private void UnsubscribeMainSyncFolderEvents()
        {
            mainSyncFolder.SyncStarted -= MainSyncFolderOnSyncStarted;
            mainSyncFolder.SyncFinished -= MainSyncFolderOnSyncFinished;
            mainSyncFolder.ConnectedChanged -= MainSyncFolderOnConnectedChanged;
            mainSyncFolder.UnauthorizedPermissionsEncountered -= MainSyncFolderUnauthorizedPermissionsEncountered;
            mainSyncFolder.ServerError -= MainSyncFolderServerError;
            mainSyncFolder.TempDirectoryError -= MainSyncFolderTempDirectoryError;
            mainSyncFolder.RetryLimitExceeded -= MainSyncFolderRetryLimitExceeded;
            mainSyncFolder.InvalidServerFileOrDirectoryName -= MainSyncFolderInvalidDriveName;
        }

        private bool CanExecuteSignOut()
        {
            return IsConfigured;
        }

        /// <summary>
        /// Analytics are recorded only after StartCore returns, with the source the command passed
        /// in.
        /// </summary>
        private async void Start(string clickedBy)
        {
            await StartCore();
            analytics.TrackDriveSyncManuallyStarted(clickedBy);
        }

        /// <summary>
        /// Handlers are attached before Start, so the first SyncStarted event is not missed, and
        /// the status shows Syncing right away. The paused setting is saved and SynchronizerStarted
        /// set only after Start returns. If Start throws, starting is still reset and the exception
        /// propagates with both left unchanged.
        /// </summary>
        private async Task StartCore()
        {
            SubscribeMainSyncFolderEvents();

            starting = true;

            try
            {
                PendingFileNames = null;
                SyncStatus = SyncStatus.Syncing;
                // If the value was true, the setter queues SetSuspended(false); because the
                // scheduler has one thread, that call runs before the Start queued next.
                SuspendSyncEnabled = false;

                await InvokeOnSyncScheduler(() => mainSyncFolder.Start());

                settingsRepository.SetSyncPaused(false);
                SynchronizerStarted = true;
            }
            finally
            {
                starting = false;
            }
        }

        private void SubscribeMainSyncFolderEvents()
        {
            mainSyncFolder.SyncStarted += MainSyncFolderOnSyncStarted;
            mainSyncFolder.SyncFinished += MainSyncFolderOnSyncFinished;
            mainSyncFolder.ConnectedChanged += MainSyncFolderOnConnectedChanged;
            mainSyncFolder.UnauthorizedPermissionsEncountered += MainSyncFolderUnauthorizedPermissionsEncountered;
            mainSyncFolder.ServerError += MainSyncFolderServerError;
            mainSyncFolder.TempDirectoryError += MainSyncFolderTempDirectoryError;
            mainSyncFolder.RetryLimitExceeded += MainSyncFolderRetryLimitExceeded;
            mainSyncFolder.InvalidServerFileOrDirectoryName += MainSyncFolderInvalidDriveName;
        }

        private async void Pause(string clickedBy)
        {
            await PauseCore();
            analytics.TrackDriveSyncManuallyPaused(clickedBy);
        }

        /// <summary>
        /// Unlike CleanUp it has no null check; it is reached through the Pause command or through
        /// handlers that first check SynchronizerStarted.
        /// </summary>
        private async Task PauseCore()
        {
            pausing = true;
            UnsubscribeMainSyncFolderEvents();

            // Will notify MainSyncFolder to prepare for the cancellation
            // Wont be able to publish to its progress; it should be stopped
            mainSyncFolder.RequestCancel();

            // Queueing action in SynchronizerTaskScheduler that will stop SyncProcessTask at the very last step
            await InvokeOnSyncScheduler(mainSyncFolder.Stop);

            settingsRepository.SetSyncPaused(true);
            SynchronizerStarted = false;
            SyncStatus = SyncStatus.Paused;
            pausing = false;
        }

        /// <summary>
        /// Pause and Start are enabled in opposite states of SynchronizerStarted, and both are
        /// disabled while a start or pause is running.
        /// </summary>
        private bool CanExecutePause(string clickedBy)
        {
            return SynchronizerStarted && !starting && !pausing;
        }

        private bool CanExecuteStart(string clickedBy)
        {
            return !SynchronizerStarted && !starting && !pausing;
        }

        private bool CanExecuteManualPartialSync()
        {
            return AutomationTestModeEnabled
                && SynchronizerStarted
                && !starting
                && !pausing
                && (SyncStatus == SyncStatus.UpToDate || PendingFileNames?.Count > 0);
        }

        /// <summary>
        /// Every exception from the launch becomes an error notification, and the analytics event
        /// is sent whether or not the launch succeeded.
        /// </summary>
        private async void OpenNewDocument()
        {
            try
            {
                await processStarter.OpenFileUsingAssociatedApplication("Documents.exe");
            }
            catch
            {
                dialogService.ShowErrorNotification(OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_OpenDocumentsFailed"), OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_MessageBoxTitle"));
            }

            analytics.TrackDriveOpenNewDocument();
        }

        private async void OpenNewSpreadsheet()
        {
            try
            {
                await processStarter.OpenFileUsingAssociatedApplication("Sheets.exe");
            }
            catch
            {
                dialogService.ShowErrorNotification(OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_OpenSheetsFailed"), OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_MessageBoxTitle"));
            }

            analytics.TrackDriveOpenNewSpreadsheet();
        }

        private async void OpenNewPresentation()
        {
            try
            {
                await processStarter.OpenFileUsingAssociatedApplication("Slides.exe");
            }
            catch
            {
                dialogService.ShowErrorNotification(OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_OpenSlidesFailed"), OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_MessageBoxTitle"));
            }

            analytics.TrackDriveOpenNewPresentation();
        }

        /// <summary>
        /// Needs SyncUser for the account and token; the command allows it only when configured,
        /// and MainSyncFolderInvalidDriveName calls it after pausing. Failures are shown and
        /// logged, and analytics are tracked either way.
        /// </summary>
        private async void OpenWebDrive()
        {
            try
            {
                string webDriveUrl = await urlBuilder.BuildOpenWebDriveUrl(SyncUser.User.Account, SyncUser.User.Token, CancellationToken.None);
                await processStarter.OpenFileUsingAssociatedApplication(webDriveUrl);
            }
            catch (Exception ex)
            {
                dialogService.ShowErrorNotification(OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_ViewInWebFailedMessage"), OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_MessageBoxTitle"));
                logger.LogError("View in web failed!", ex);
            }

            analytics.TrackDriveOpenWeb();
        }

        /// <summary>
        /// At most one preferences window: an open one is brought forward. Otherwise the two event
        /// subscriptions are made, parameters are built for the configured or unconfigured layout,
        /// and the window is shown. Its close callback removes the subscriptions and then signs
        /// out, upgrades or refreshes the user.
        /// </summary>
        private void ShowPreferencesWindow()
        {
            if (showingPreferencesWindow)
                return;

            if (preferenceWindow != null)
            {
                preferenceWindow.BringWindowToFront();
                return;
            }

            showingPreferencesWindow = true;

            // ObserveOn with the current SynchronizationContext sends both requests back to the
            // context that opened the window, so this method must run on the UI thread.
            manageAccountRequestedSubscription = eventPublisher.GetEvent<ManageAccountRequestedEvent>()
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(ManageAccountRequested);
            moveRootFolderRequestedSubscription = eventPublisher.GetEvent<MoveRootFolderRequestedEvent>()
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(MoveRootFolderRequested);

            QuareFen.Framework.Wpf.DialogService.IDialogParameters dialogParameters;
            if (IsConfigured)
            {
                // All values are taken now; later changes such as a new cloud-space figure do not
                // reach a window that is already open.
                dialogParameters = new ConfiguredPreferencesDialogParameters(
                    UserProfileViewModel?.ProfilePictureUrl,
                    CloudSpace,
                    brivoVia.CurrentUser.LoginType,
                    brivoVia.CurrentUser.Name,
                    brivoVia.CurrentUser.CurrentAlias,
                    AppMode.IsPremium,
                    AppMode.ViewMode.IsViewMode,
                    SyncUser?.RootPath);
            }
            else
            {
                dialogParameters = new NotConfiguredPreferencesDialogParameters();
            }


            preferenceWindow = dialogService.ShowPreferences(dialogParameters, (dialogResult) =>
            {
                preferenceWindow = null;

                manageAccountRequestedSubscription.Dispose();
                moveRootFolderRequestedSubscription.Dispose();

                PreferencesDialogResult preferencesResult = dialogResult as PreferencesDialogResult;

                // Sign-out also happens without the flag when the logged-in account differs from
                // the sync user's, for example after signing in to another account from inside
                // preferences.
                if (preferencesResult?.ShouldSignOut == true
                    || (SyncUser != null && !brivoVia.CurrentUser.IsSame(SyncUser.User.Account)))
                {
                    SignOut();
                }
                else if (preferencesResult?.ShouldUpgrade == true)
                {
                    UpgradeCommand.Execute("Preferences");
                }
                else
                {
                    RefreshUserIfNeeded();
                }
            });
            showingPreferencesWindow = false;
        }

        /// <summary>
        /// Captures the current user before CleanUp stops syncing. After a full move, or a move
        /// whose old folder could not be deleted, the new path becomes the root. Any other failure
        /// keeps the old root, except that a failed system-data update signs out. Init then
        /// restarts on whichever root applies; explorer integration and the finished event follow
        /// only if init succeeded.
        /// </summary>
        private async Task PerformMove(string newPath, CancellationToken ct)
        {
            ISyncUser currentSyncUser = SyncUser;
            await CleanUp();

            explorerIntegration.Remove();

            try
            {
                // The token is passed from the move-progress window, so cancellation arrives as a
                // MoveRootFolderException with the Cancelled reason.
                await mover.Move(currentSyncUser.RootPath, newPath, ct);

                string movedMessage = string.Format(OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_MovedSuccessfully"), newPath);
                dialogService.ShowInfoNotification(movedMessage, OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_MessageBoxTitle"));
                currentSyncUser = new SyncUser(currentSyncUser.User.Account, currentSyncUser.User.Token, currentSyncUser.User.Name, newPath);
            }
            catch (DeleteOldRootFolderException)
            {
                string infoText = string.Format(OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_MovedButOldFolderCouldNotBeDelete"), newPath);
                dialogService.ShowInfoNotification(infoText, OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_MessageBoxTitle"));
                currentSyncUser = new SyncUser(currentSyncUser.User.Account, currentSyncUser.User.Token, currentSyncUser.User.Name, newPath);
            }
            catch (MoveRootFolderException ex)
            {
                logger.LogInfo("Move root folder failed.", ex);

                string messageText = OfficeSuite.Localization.LocalizersRegistry.Localize(ConvertMoveFailReasonToResourceString(ex.FailReason));

                // When the copy at the new location could not be removed, that path is added as a
                // second line of the error.
                if (ex.HasRemoveCopyFailed)
                {
                    string errorMessage = string.Format(OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_CopiedFolderCouldNotBeDelete"), newPath);
                    messageText += Environment.NewLine + errorMessage;
                }

                // when the system data could not be updated we cannot access the storage db rows anymore
                if (ex.FailReason == MoveFailReason.UpdateSystemDataFailed)
                {
                    logger.LogError("Error updating InfoStorage in DB after folder is moved!");
                    SignOut();
                    return;
                }

                dialogService.ShowErrorNotification(messageText, OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_MessageBoxTitle"));
            }

            // Runs after a failure as well, so sync restarts on the old root.
            await TryInit(currentSyncUser);
            if (IsConfigured)
            {
                explorerIntegration.Integrate(currentSyncUser.RootPath);
                eventPublisher.Publish(new MoveRootFolderFinishedEvent(currentSyncUser.RootPath));
            }
            UpdateTrayIcon();
        }

        /// <summary>
        /// Maps each fail reason to a localization key; file-in-use and copy failures share one
        /// message, and reasons not listed return null.
        /// </summary>
        private string ConvertMoveFailReasonToResourceString(MoveFailReason reason)
        {
            switch (reason)
            {
                case MoveFailReason.Cancelled:
                    return "OSS_MoveCancelled";
                case MoveFailReason.FileIsOpenenedByOtherProcess:
                case MoveFailReason.FileCannotBeCopied:
                    return "OSS_FilesCannotBeMoved";
                case MoveFailReason.NotEnoughSpace:
                    return "OSS_NotEnoughSpaceForMove";
                case MoveFailReason.UpdateSystemDataFailed:
                    return "OSS_FatalErrorOnMove";
                case MoveFailReason.NewDirectoryExists:
                    return "OSS_SelectedFolderAlreadyExist";
                case MoveFailReason.NoAccessToNewDirectory:
                    return "OSS_NoAccessToDirectoryToMove";
                case MoveFailReason.NewFileAppearedWhileMoving:
                    return "OSS_ChangesDetectedWhileMoving";
                case MoveFailReason.NoAccessToExisting:
                    return "OSS_NoAccessToExistingFilesWhenMoving";
                case MoveFailReason.UnexpectedNotFatalError:
                    return "OSS_NonFatalErrorOnMove";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Failures to open the help center are logged and shown as a localized error.
        /// </summary>
        private async void ShowHelpCenter()
        {
            try
            {
                await helpCenter.Open();
            }
            catch (Exception ex)
            {
                logger.LogError("Help center cannot be shown", ex);
                dialogService.ShowErrorNotification(OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_ShowHelpCenter"), OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_MessageBoxTitle"));
            }
        }

        /// <summary>
        /// Skipped when unconfigured, paused or offline. The cached database value, if any, is
        /// shown first, then the server figures are fetched, saved and shown. Example: a cache of 2
        /// GB used of 5 GB is displayed at once and replaced by 3 GB of 5 GB when the server
        /// answers. If the fetch fails, the cached value stays displayed.
        /// </summary>
        private async void UpdateUsedCloudSpace()
        {
            if (IsConfigured
                && SyncStatus != SyncStatus.Paused
                && SyncStatus != SyncStatus.Offline)
            {
                try
                {
                    cloudSpaceCalculating = true;

                    var dbCloudStorage = cloudStorageRepository.GetCloudStorage();

                    if (dbCloudStorage != null)
                    {
                        // Size and Maximum are cast to ulong for CloudSpace; the same cast is
                        // applied to the server values below.
                        CloudSpace = new CloudSpace((ulong)dbCloudStorage.Size, (ulong)dbCloudStorage.Maximum);
                    }

                    var storageResult = await files.Storage(SyncUser.User.Account, SyncUser.User.Token, CancellationToken.None);

                    dbCloudStorage = new DbCloudStorage()
                    {
                        Maximum = storageResult.Maximum,
                        Size = storageResult.Size
                    };

                    cloudStorageRepository.SetCloudStorage(dbCloudStorage);
                    CloudSpace = new CloudSpace((ulong)dbCloudStorage.Size, (ulong)dbCloudStorage.Maximum);
                }
                catch (Exception ex)
                {
                    logger.LogError("Files storage failed", ex);
                }
                finally
                {
                    cloudSpaceCalculating = false;
                }
            }
        }

        private void Setup()
        {
            ShowSetupWindow();
        }

        /// <summary>
        /// Only disconnection is handled; the status leaves Offline when the next SyncStarted sets
        /// Syncing.
        /// </summary>
        private void MainSyncFolderOnConnectedChanged(object sender, ConnectedChangedEventArgs e)
        {
            if (!e.IsConnected)
            {
                // updating the drive state following offline-event is necessary
                // drive might still initiate some actions initiated by the web changes
                mainDispatcher.InvokeAsync(() => SyncStatus = SyncStatus.Offline);
            }
        }

        /// <summary>
        /// Ignores a finish that arrives after a pause, so a late event cannot overwrite Paused.
        /// The pending names are reloaded from the repository after each finish.
        /// </summary>
        private void MainSyncFolderOnSyncFinished(object sender, SyncFinishedEventArgs e)
        {
            mainDispatcher.InvokeAsync(() =>
            {
                if (SynchronizerStarted)
                {
                    // UpToDate needs both a successful run and zero pending files. A successful run
                    // that leaves 3 files pending still shows Syncing.
                    if (e.Successful && e.NumberOfPendingFiles == 0)
                        SyncStatus = SyncStatus.UpToDate;
                    else
                        SyncStatus = SyncStatus.Syncing;

                    PendingFileNames = pendingNodeRepository.GetAllPendingNodeNames();
                }
            });
        }

        /// <summary>
        /// Permission, temp-directory and retry-limit errors all go through HandleSyncFolderError,
        /// which pauses syncing.
        /// </summary>
        private void MainSyncFolderUnauthorizedPermissionsEncountered(object sender, EventArgs e)
        {
            mainDispatcher.InvokeAsync(async () => await HandleSyncFolderError(OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_PermissionsErrorMessage")));
        }

        private void MainSyncFolderTempDirectoryError(object sender, PathEventArgs e)
        {
            mainDispatcher.InvokeAsync(async () =>
            {
                // The message names the path that could not be created because something already
                // exists there.
                string message = string.Format(OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_FileOrFolderAlreadyExist"), e.Path);
                await HandleSyncFolderError(message);
            });
        }

        private void MainSyncFolderRetryLimitExceeded(object sender, EventArgs e)
        {
            mainDispatcher.InvokeAsync(async () => await HandleSyncFolderError(OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_RetryLimitExceeded")));
        }

        /// <summary>
        /// When a server item has a name the local file system cannot use, sync is paused, the
        /// names are listed comma-joined (items "report" and "draft" give "report, draft") and the
        /// web drive is opened.
        /// </summary>
        private void MainSyncFolderInvalidDriveName(object sender, InvalidServerFileOrDirectoryNameEventArgs e)
        {
            mainDispatcher.InvokeAsync(async () =>
            {
                if (SynchronizerStarted)
                {
                    await PauseCore();
                    string concatenatedNames = string.Join(", ", e.Names);
                    string message = string.Format(OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_InvalidDriveName"), concatenatedNames);
                    analytics.TrackDriveSyncAutomaticallyPaused(message);
                    dialogService.ShowErrorNotification(message, OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_MessageBoxTitle"));
                    OpenWebDrive();
                }
            });
        }

        /// <summary>
        /// Acts only while sync is running. It pauses, records the automatic pause, shows the
        /// message and opens the sync folder in the file manager.
        /// </summary>
        private async Task HandleSyncFolderError(string message)
        {
            if (SynchronizerStarted)
            {
                await PauseCore();
                analytics.TrackDriveSyncAutomaticallyPaused(message);
                dialogService.ShowErrorNotification(message, OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_MessageBoxTitle"));
                await OpenSyncRoot();
            }
        }

        /// <summary>
        /// Only when configured. Authentication and device-limit failures sign out and then show
        /// the server message as information; every other code pauses through
        /// HandleSyncFolderError.
        /// </summary>
        private void MainSyncFolderServerError(object sender, ServerErrorEventArgs e)
        {
            mainDispatcher.InvokeAsync(async () =>
            {
                if (IsConfigured)
                {
                    // The message is localized from the error code before any sign-out.
                    string message = e.ErrorCode.Localize();

                    switch (e.ErrorCode)
                    {
                        case ServerCodeErrorException.ApiErrorCode.AuthenticationFailed:
                        case ServerCodeErrorException.ApiErrorCode.DeviceLimitReached:
                            await SingOutCore();
                            dialogService.ShowInfoNotification(message, OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_MessageBoxTitle"));
                            break;
                        default:
                            await HandleSyncFolderError(message);
                            break;
                    }
                }
            });
        }

        private void MainSyncFolderOnSyncStarted(object sender, SyncStartedEventArgs e)
        {
            // A new sync run clears the pending-file list, which SyncFinished fills again.
            mainDispatcher.InvokeAsync(() =>
            {
                PendingFileNames = null;
                SyncStatus = SyncStatus.Syncing;
            });
        }

        /// <summary>
        /// At most one setup window: an open one is brought forward. On close, init runs only if
        /// the wizard produced a user whose account matches the account currently logged in; the
        /// tray icon is updated either way.
        /// </summary>
        private void ShowSetupWindow()
        {
            if (setupDriveWindow != null)
            {
                setupDriveWindow.BringWindowToFront();
                return;
            }

            analytics.TrackDriveStartSetup(MiraLor.BrivoVia.BrivoVia.Instance.CurrentUser.IsLogged);
            setupDriveWindow = dialogService.ShowSetupWizard(async (syncUserStore) =>
            {
                setupDriveWindow = null;

                if (syncUserStore.SyncUser != null
                    && brivoVia.CurrentUser.IsSame(syncUserStore.SyncUser.User.Account))
                {
                    await TryInit(syncUserStore.SyncUser);
                }

                UpdateTrayIcon();
            });
        }

        private bool CanExecuteOpenFileExplorer()
        {
            return IsConfigured;
        }

        private bool CanExecuteOpenWebDrive()
        {
            return IsConfigured;
        }

        private bool CanReuseLastKnownDirectory(AccountInfo lastKnownInfo, string account)
        {
            // Compares the account strings with ==, which is an exact, case-sensitive match.
            return lastKnownInfo.IsReliable() && account == lastKnownInfo.Account;
        }

        /// <summary>
        /// Ignored while setup, preferences or a logout is in progress, except that a logout there
        /// still clears the single-sign flag. For the configured account, profile and token are
        /// updated in place; another account or an unconfigured app only refreshes the profile.
        /// </summary>
        private void BrivoViaUserInfoChanged(object sender, MiraLor.EventArguments.UserInfoArgs e)
        {
            mainDispatcher.InvokeAsync(async () =>
            {
                if (setupDriveWindow != null || logoutUnderway || preferenceWindow != null)
                {
                    if (!e.NewUser.IsLogged)
                        singleSignedIn = false;
                    return;
                }

                if (e.NewUser.IsLogged)
                {
                    if (IsConfigured && e.NewUser.Account == SyncUser.User.Account)
                    {
                        UserProfileViewModel.Name = e.NewUser.Name;
                        UserProfileViewModel.ProfilePictureUrl = e.NewUser.ProfileImageUrl;
                        UserProfileViewModel.Alias = e.NewUser.CurrentAlias;
                        // The token is replaced on the existing SyncUser.User object, so later URL
                        // and storage calls read the new token.
                        SyncUser.User.Token = e.NewUser.Token;
                    }
                    else
                    {
                        UpdateUserProfileViewModel(e.NewUser);
                    }
                }
                else
                {
                    // A logged-out user stops syncing through CleanUp and, as after a sign-out, is
                    // no longer configured. The sign-out itself is not repeated.
                    singleSignedIn = false;
                    await CleanUp();
                    IsConfigured = false;
                }
            });
        }

        private void UpdateUserProfileViewModel(MiraLor.Controls.Dialogs.Login.Bag.User user)
        {
            // A profile is created only when no account info is saved and the user is logged in;
            // otherwise the current profile view model is kept.
            if (accountInfoRepository.Read() == null && user.IsLogged)
            {
                UserProfileViewModel = new UserProfileViewModel(user.Name, user.CurrentAlias, user.ProfileImageUrl);
            }
        }

        /// <summary>
        /// The returned task completes when the action has run on the sync thread and faults if the
        /// action throws. CancellationToken.None means queued work is never dropped.
        /// </summary>
        private Task InvokeOnSyncScheduler(Action action)
        {
            return Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, syncTaskScheduler);
        }

        private void InterprocessRequestCloseRequested(object sender, EventArgs e)
        {
            // Exit is run on the UI thread, the same path as the Exit command.
            mainDispatcher.InvokeAsync(Exit);
        }

        private void InterprocessRequestActivateRequested(object sender, EventArgs e)
        {
            mainDispatcher.InvokeAsync(() =>
            {
                // The main window is not shown over an open preferences or setup window.
                if (preferenceWindow == null && setupDriveWindow == null)
                {
                    RequestShowCore();
                }
            });
        }

        private void InterprocessRequestActivateOrOpenSyncFolderRequested(object sender, EventArgs e)
        {
            mainDispatcher.InvokeAsync(async () =>
            {
                // A configured app opens its sync folder; an unconfigured one shows the main
                // window so the user can set it up.
                if (IsConfigured)
                {
                    await OpenSyncRoot();
                }
                else
                {
                    RequestShowCore();
                }
            });
        }

        private void ShowGoPremium(string clickedBy)
        {
            // Only one of the Go Premium and payment windows is open at a time; whichever is open
            // is brought forward and no analytics are sent.
            if (goPremiumWindow != null || paymentWindow != null)
            {
                if (goPremiumWindow != null)
                    goPremiumWindow.BringWindowToFront();
                else
                    paymentWindow.BringWindowToFront();
                return;
            }

            // Dereferences SyncUser, so the app must be configured before this runs.
            var dialogParameters = new GoPremiumDialogParameters(SyncUser.User, clickedBy);
            goPremiumWindow = dialogService.ShowGoPremium(dialogParameters, async (dialogResult) =>
            {
                goPremiumWindow = null;
                await GoPremiumCallback(dialogResult);
            });

            analytics.TrackDriveUpgradeClicked(clickedBy);
        }

        private async Task GoPremiumCallback(QuareFen.Framework.Wpf.DialogService.IDialogResult dialogResult)
        {
            // Runs only when the dialog returned a GoPremiumDialogResult with UpgradeNow set; any
            // other result leaves nothing open.
            if (dialogResult is GoPremiumDialogResult goPremiumResult && goPremiumResult.UpgradeNow)
            {
                bool availabilityTrial = trialAvailability.IsTrialAvailable;

                var personalPromoConfig = new MiraLor.Controls.Dialogs.PersonalPromo.PersonalPromoAdmission(personalPromoConfigProvider);
                var personalPromoConfiguration = personalPromoConfigProvider.GetPersonalPromoConfig();
                // The discount code is empty unless the personal-promo admission says a promo
                // applies.
                var discountCode = personalPromoConfig.HasPersonalPromo ? personalPromoConfiguration.DiscountCode : string.Empty;

                var cartUrls = linksService.GetInAppCartLinksConfig();

                string abTestGroup = abTestGroupProvider.ABTestGroup;

                try
                {
                    // The payment dialog builds its cart from what is bought and how (104's payment dialog view model).
                    var paymentWindowParameters = new MiraLor.DialogServices.Parameters.PaymentDialogParameters(
                        new MiraLor.BrivoVia.Upgrade.CartParams(goPremiumResult.ClickedBy, discountCode, availabilityTrial, featuredInApp.GetFeaturedInApp(), null),
                        new MiraLor.Utils.Analytics.GA4UserFlowData(goPremiumResult.ClickedBy, MiraLor.Utils.Analytics.TriggeredBySource.user));

                    // When the payment window closes, the field is cleared and purchase data is
                    // refreshed, whatever the result.
                    paymentWindow = dialogService.ShowPaymentWindow(paymentWindowParameters, async paymentWindowResult =>
                    {
                        paymentWindow = null;
                        await brivoVia.RefreshPurchase();
                    });
                }
                catch (WebException exceptionWeb)
                {
                    logger.LogError("Go premium failed", exceptionWeb);
                    dialogService.ShowErrorNotification(OfficeSuite.Localization.LocalizersRegistry.Localize("NoConnectionError"), OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_MessageBoxTitle"));
                }
                catch (Exception exception)
                {
                    logger.LogError("Go premium failed", exception);
                    dialogService.ShowErrorNotification(OfficeSuite.Localization.LocalizersRegistry.Localize("OSM_GenericErrorMessage"), OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_MessageBoxTitle"));
                }
            }
        }

        private async void ManageAccountRequested(ManageAccountRequestedEvent manageAccountRequestedEvent)
        {
            await ManageAccount();
        }

        private void MoveRootFolderRequested(MoveRootFolderRequestedEvent moveRootFolderRequestedEvent)
        {
            MoveRootFolderCore();
        }

        /// <summary>
        /// Cancelling the picker ends the move. An invalid choice shows an error and reopens the
        /// picker by calling itself. A valid, non-existent target is confirmed and then handed to
        /// the progress window.
        /// </summary>
        private void MoveRootFolderCore()
        {
            using (var folderBrowserDialog = new FolderBrowserDialog())
            {
                var result = folderBrowserDialog.ShowDialog();

                if (result == DialogResult.OK)
                {
                    // The chosen folder is the parent, not the root itself. Choosing D:\Data gives
                    // D:\Data\TelreZo as the new root.
                    var newPath = Path.Combine(folderBrowserDialog.SelectedPath, ApplicationTitle);

                    // The root plus a trailing separator blocks targets inside the root while
                    // allowing siblings with a longer name. With root D:\Data\TelreZo, picking
                    // D:\Data\TelreZo\Old is rejected, D:\Data\TelreZoArchive is allowed, and
                    // picking D:\Data gives the root itself, which the existence check then
                    // rejects.
                    if (newPath.StartsWith(SyncUser.RootPath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                    {
                        dialogService.ShowErrorNotification(OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_FolderInsideRootSelectedForMove"), OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_MessageBoxTitle"));
                        MoveRootFolderCore();
                        return;
                    }

                    // The move needs a target that does not exist yet, so an existing file or
                    // folder at that path is rejected.
                    if (fileSystem.FileOrDirectoryExists(newPath) == false)
                    {
                        string message = string.Format(OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_ConfirmRootFolderMove"), newPath);
                        string title = OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_MessageBoxTitle");
                        var dialogResult = dialogService.ShowMessage(message, title, MiraLor.GaldeTixButton.YesNo, MiraLor.GaldeTixImage.Warning);

                        if (dialogResult == MiraLor.GaldeTixResult.Yes)
                        {
                            // PerformMove is passed as a delegate; the progress window runs it and
                            // supplies the cancellation token.
                            var dialogParameters = new MoveRootFolderDialogParameters(ct => PerformMove(newPath, ct));
                            dialogService.ShowMoveProgressWindow(dialogParameters, null);
                        }
                    }
                    else
                    {
                        string message = string.Format(OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_SyncFolderAlreadyExist"), newPath);
                        dialogService.ShowErrorNotification(message, OfficeSuite.Localization.LocalizersRegistry.Localize("OSS_MessageBoxTitle"));
                        MoveRootFolderCore();
                    }
                }
            }
        }
        private bool CanExecuteUpdateUsedCloudSpace()
        {
            return !cloudSpaceCalculating;
        }


        private async void Activated()
        {
            // Refreshes login and purchase data only if the manage-account page was opened since
            // the last refresh.
            await RefreshUserIfNeeded();
        }

        private void OptionsOpened()
        {
            analytics.TrackDriveOpenOptions();
        }

        /// <summary>
        /// A failure to load the icon is only logged; the tray icon is still made visible and its
        /// handlers are attached.
        /// </summary>
        private void SetupNotifyIcon()
        {
            try
            {
                string iconResourcePath = "/DriveAppIcon.ico";
                SetTrayIcon(iconResourcePath);
            }
            catch (Exception ex)
            {
                logger.LogWarn("Setup notify icon failed", ex);
            }

            notifyIcon.Visible = true;
            notifyIcon.MouseUp += NotifyIcon_MouseUp;
            notifyIcon.DoubleClick += NotifyIconOnDoubleClick;
        }

        private async void NotifyIconOnDoubleClick(object sender, EventArgs e)
        {
            await OpenSyncRoot();
        }

        /// <summary>
        /// Releasing any mouse button on the tray icon shows the main window.
        /// </summary>
        private void NotifyIcon_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            RequestShowCore();
        }

        private void UpdateTrayIcon()
        {
            // When the drive is not configured, a fixed icon is shown whatever the sync status is.
            // The default branch covers UpToDate.
            if (IsConfigured)
            {
                switch (SyncStatus)
                {
                    case SyncStatus.Paused:
                        SetTrayIcon("/Images/Icons/StatusPaused.ico");
                        break;
                    case SyncStatus.Syncing:
                        SetTrayIcon("/Images/Icons/StatusSyncing.ico");
                        break;
                    case SyncStatus.Offline:
                        SetTrayIcon("/Images/Icons/StatusNoConnection.ico");
                        break;
                    default:
                        SetTrayIcon("/DriveAppIcon.ico");
                        break;
                }
            }
            else
            {
                SetTrayIcon("/Images/Icons/StatusSyncingStopped.ico");
            }
        }

        /// <summary>
        /// Loads the icon from application resources at the small-icon size scaled by DPI; for
        /// example, 16 px at a scale of 1.5 gives 24 px. The previous icon is disposed only after
        /// the new one is assigned. Any failure is logged and leaves the current icon in place.
        /// </summary>
        private void SetTrayIcon(string icon)
        {
            try
            {
                var iconStream = System.Windows.Application.GetResourceStream(new Uri(icon, UriKind.Relative)).Stream;
                double dpiScale = QuareFen.Wpf.Utils.UIHelper.GetCurrentDPIScaleFactor();
                int w = (int)(SystemParameters.SmallIconWidth * dpiScale);
                int h = (int)(SystemParameters.SmallIconHeight * dpiScale);

                var previousIcon = notifyIcon.Icon;
                notifyIcon.Icon = new System.Drawing.Icon(iconStream, w, h);
                previousIcon?.Dispose();
                iconStream.Dispose();
                notifyIcon.Text = ApplicationTitle;
            }
            catch (Exception ex)
            {
                logger.LogWarn("Error loading icon " + icon, ex);
            }
        }

        /// <summary>
        /// Any open preferences window is closed before the question is asked.
        /// </summary>
        private void HandleInvalidRoot(string message)
        {
            preferenceWindow?.Close();

            MiraLor.GaldeTixResult dialogResult = dialogService.AskProblemWithRootFolderQuestion(message);

            // Yes keeps the app running and shows the main window. Any other answer exits.
            if (dialogResult == MiraLor.GaldeTixResult.Yes) 
            {
                RequestShowCore();
            }
            else
            {
                Exit();
            }
        }

        /// <summary>
        /// Sends a keep-alive analytics event with the days since first startup each time the day
        /// changes.
        /// </summary>
        private void TimeNotifierDayChanged(object sender, EventArgs e)
        {
            logger.LogInfo($"Keep alive GA event sent at {DateTime.Now}");
            string daysSinceStartup = new MiraLor.Utils.FirstStartUpDateProvider().GetDaysSinceFirstStartUp();
            analytics.TrackKeepAliveSession(daysSinceStartup);
        }

        /// <summary>
        /// Shows the window, and if a single sign-on arrived while configured, pulses
        /// AutomaticallySignedIn and clears the flag, so the signal is delivered only once.
        /// </summary>
        private void RequestShowCore()
        {
            RequestShow();

            if (IsConfigured && singleSignedIn)
            {
                AutomaticallySignedIn = true;
                AutomaticallySignedIn = false;
                singleSignedIn = false;
            }
        }

        private bool automaticallySignedIn;
        /// <summary>
        /// Set on the UI thread when a single sign-on event arrives; cleared when a logout is seen
        /// or after RequestShowCore has delivered it.
        /// </summary>
        private bool singleSignedIn;
        private void BrivoViaSingleSignedIn(object sender, MiraLor.EventArguments.UserInfoArgs e)
        {
            mainDispatcher.InvokeAsync(() => singleSignedIn = true);
        }
    }
}
