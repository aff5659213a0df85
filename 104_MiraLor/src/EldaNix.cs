/*
 * Provides the abstract WPF application base that each program derives from, holding process-wide
 * identity values and the startup, window and shutdown steps that derived code calls. The
 * constructor warms services and merges shared styles, and OnStartup connects Windows messages to
 * the session-end manager before the base startup runs. Derived code then builds the main window
 * with PrepareMainWindow, which resolves every dependency into one parameter object and passes it
 * to the abstract CreateViewModel. Almost every service is fetched from ServiceLocator.Current
 * when it is used, so the container must be configured before these members run. Launch counters
 * and first-launch stamps are written through ReadWriteAtomic on the settings repositories, and
 * OnExit disposes the window view model and the shutdown disposables.
 */
#nullable disable
using CommunityToolkit.Mvvm.Messaging;
using QuareFen;
using QuareFen.Configuration.Installer;
using QuareFen.Constants;
using QuareFen.Constants.AppInfo;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Diagnostics;
using OfficeSuite.Organizer.Common;
using QuareFen.Logging;
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.DeviceIdentification;
using QuareFen.BrivoVia.InAppEvents;
using QuareFen.Platform;
using QuareFen.Presentation.RecentFiles;
using QuareFen.Telemetry;
using QuareFen.UetAnalytics;
using QuareFen.Windows;
using QuareFen.Windows.ApplicationRestart;
using QuareFen.Windows.Diagnostics;
using QuareFen.Windows.Registries;
using QuareFen.Windows.SessionManagement;
using QuareFen.Windows.SingleSign;
using QuareFen.Wpf.Controls.Callouts;
using QuareFen.Wpf.Themes;
using QuareFen.Wpf.Windows;
using OfficeSuite;
using OfficeSuite.BrivoVia.FileTransfer;
using OfficeSuite.Settings;
using MiraLor.AppMode;
using MiraLor.AutoUpdate;
using MiraLor.Banderols.UI;
using MiraLor.Cloud;
using MiraLor.Cloud.DataStorage;
using MiraLor.CommandLine;
using MiraLor.CommandLine.Commands;
using MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;
using MiraLor.Controls.Dialogs.TipOfTheDay;
using MiraLor.Controls.Dialogs.Winback;
using MiraLor.Controls.SurveyDuringUsage;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.EULA;
using Prism.Events;
using MiraLor.FileDialogs;
using MiraLor.FileSystemIO;
using MiraLor.HappyFlow;
using MiraLor.Installations;
using MiraLor.LockedFeatures;
using MiraLor.Logging;
using MiraLor.BrivoVia;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Partners;
using MiraLor.RateService;
using MiraLor.RecentFiles.RecentFileStorages.LocalStorage;
using QuareFen.Presentation.RecentFiles;
using MiraLor.Referral;
using MiraLor.SessionManagement;
using MiraLor.Settings;
using MiraLor.SingleSign;
using MiraLor.TagManager.Providers.AppLinks;
using MiraLor.TagManager.Providers.Collaboration;
using MiraLor.TagManager.Providers.RateUs;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.UserProductResearchService;
using MiraLor.UserProductResearchService.UserProductResearchSettingsProvider;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.Utils.FirstStartUpDataProvider;
using MiraLor.Utils.Logger;
using MiraLor.ViewModels;
using MiraLor.ViewModels.AppSwitcher;
using MiraLor.ViewModels.Collaboration;
using CommonServiceLocator;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace MiraLor
{
    /// <summary>
    /// Derived classes supply the window, view model, factory creator, startup command, locked
    /// features and tips, and this base decides when the window and view model are created and
    /// shown.
    /// </summary>
    public abstract class EldaNix : RenriNia
    {
        /// <summary>
        /// Exposed read-only through UpgradeButtonVM. Nothing in this class assigns it, so it stays
        /// null until a derived class sets it.
        /// </summary>
        protected MiraLor.ViewModels.UpgradeButtonViewModel _upgradeButtonVM;

        /// <summary>
        /// Static, so one value is shared by the whole process, not kept per instance. The
        /// constructor stores its name argument here through SetApplicationName.
        /// </summary>
        private static string applicationName;

        /// <summary>
        /// Nullable so that an unset ID can be told apart from a set one.
        /// </summary>
        private static ApplicationID? applicationID;

        /// <summary>
        /// Both icon names stay null until SetApplicationIconName or SetDefaultFileTypeIconName is
        /// called.
        /// </summary>
        private static string applicationIconName;

        private static string defaultFileTypeIconName;

        /// <summary>
        /// Stays null until the first read of GA4Analytics, which then caches the resolved instance
        /// here.
        /// </summary>
        private IGA4Analytics gA4Analytics;

        /// <summary>
        /// Backing field that the RecentFilesViewModel property fills on its first read.
        /// </summary>
        private RecentFilesViewModel recentFilesViewModel;

        /// <summary>
        /// Each instance gets its own document dialog store and picture dialog store when it is
        /// created. Both fields are readonly, so neither store is ever replaced.
        /// </summary>
        protected readonly FileDialogStore lastUsedDocumentStore = new OpenDocumentStore();

        protected readonly FileDialogStore lastOpenedPictureStore = new OpenPictureStore();

        public abstract ILockedFeatures LockedFeatures { get; }

        public abstract ITipsOfTheDay TipsOfTheDay { get; }

        /// <summary>
        /// Derived applications implement these factories. CreateWindow is called from
        /// PrepareMainWindow and CreateViewModel from PrepareWindowViewModel.
        /// </summary>
        protected abstract MSFactoryCreater CreateMSFactoryCreater();

        protected abstract MSWindow CreateWindow();

        protected abstract OfficeWindowViewModel CreateViewModel(IWindowViewModelParams windowViewModelParams);

        /// <summary>
        /// Analytics is passed as a factory delegate, not as an instance, so the command obtains it
        /// only when it calls the delegate.
        /// </summary>
        protected abstract IStartupCommand CreateStartupCommand(Dictionary<string, string> arguments, MSWindow window, ILogger logger, IBrivoViaService brivoViaService, ITelreZoIntegration telreZoIntegration, Func<IGA4Analytics> analyticsFactory);

        /// <summary>
        /// Chains to the two-argument constructor with a null settings path.
        /// </summary>
        protected EldaNix(string name) : this(null, name)
        {
        }

        /// <summary>
        /// Steps run in this order: background services are warmed up first, then the name is
        /// stored, then the UI overrides, shutdown mode and shared styles are set. SetShutdownMode
        /// is virtual and is called from this base constructor, so a derived override runs before
        /// the derived constructor body has run. A program that keeps settings of its own names
        /// their file (RenriNia's JsonModuleSettingsPath).
        /// </summary>
        protected EldaNix(string jsonModuleSettingsPath, string name) : base(jsonModuleSettingsPath, name, MiraLor.AppConfiguration.TelemetryHost)
        {
            WarmupBackgroundServices();
            EldaNix.SetApplicationName(name);
            StaticUIOverrides.Initialize();
            SetShutdownMode();
            InitializeCommonStyles();
        }

        /// <summary>
        /// Raised by NotifyLoadingCompleted, which KillSplashScreen calls. Handlers receive this
        /// application as sender and EventArgs.Empty.
        /// </summary>
        public event EventHandler<EventArgs> LoadingCompleted;

        public static string ApplicationName
        {
            get
            {
                return EldaNix.applicationName;
            }
        }

        public static ApplicationID ApplicationID
        {
            get
            {
                // Reading this before SetApplicationID throws "ApplicationID not initialized".
                // Once SetApplicationID(x) has run, it returns x.
                if (EldaNix.applicationID == null)
                {
                    throw new Exception("ApplicationID not initialized");
                }
                return EldaNix.applicationID.Value;
            }
        }

        public static string ApplicationIconName
        {
            get
            {
                return EldaNix.applicationIconName;
            }
        }

        public static string DefaultFileTypeIconName
        {
            get
            {
                return EldaNix.defaultFileTypeIconName;
            }
        }

        /// <summary>
        /// Static with a protected setter, so only this class and derived classes assign it, and
        /// every instance sees the same window.
        /// </summary>
        public static WindowBase SideBarWindow { get; protected set; }

        /// <summary>
        /// Set by PrepareWindowViewModel from CreateViewModel and null until then. OnExit handles
        /// the null case with its null-conditional Dispose.
        /// </summary>
        public OfficeWindowViewModel WindowViewModel { get; private set; }

        /// <summary>
        /// Hides Application.Current with the same lookup as CurrentMSApp, so callers get the typed
        /// instance or null.
        /// </summary>
        public new static EldaNix Current
        {
            get
            {
                return EldaNix.CurrentMSApp;
            }
        }

        public static EldaNix CurrentMSApp
        {
            get
            {
                // Null when the running WPF Application is not an EldaNix.
                return System.Windows.Application.Current as EldaNix;
            }
        }

        public bool IsSessionEnding
        {
            get
            {
                try
                {
                    // Reads the flag that EldaNix_SessionEnding sets. If resolving the manager or
                    // reading the flag throws, the error is logged and the getter returns false
                    // instead of throwing.
                    return ServiceLocator.Current.GetInstance<ISessionEndManager>().IsSessionEnding;
                }
                catch (Exception ex)
                {
                    Log.WriteError("EldaNix", ex.ToString());
                    return false;
                }
            }
        }

        /// <summary>
        /// Resolved anew from the locator on every read. A derived class can override it to supply
        /// a different locker.
        /// </summary>
        public virtual IFeatureLocker FeatureLocker
        {
            get
            {
                return ServiceLocator.Current.GetInstance<IFeatureLocker>();
            }
        }

        public virtual ILockedFeatureDialogService LockedFeaturesDialogService
        {
            get
            {
                // On every read, the resolved factory is called with this application's
                // LockedFeatures, so the service follows whatever the derived class reports at
                // that moment. Nothing is cached here.
                return ServiceLocator.Current.GetInstance<Func<ILockedFeatures, ILockedFeatureDialogService>>()(this.LockedFeatures);
            }
        }

        /// <summary>
        /// Has a public setter. Nothing in this class assigns it or calls CreateMSFactoryCreater,
        /// so its value comes from derived or outside code.
        /// </summary>
        public MSFactoryCreater Factory { get; set; }

        public FileDialogStore LastUsedDocumentStore
        {
            get
            {
                return this.lastUsedDocumentStore;
            }
        }

        public FileDialogStore LastOpenedPictureStore
        {
            get
            {
                return this.lastOpenedPictureStore;
            }
        }

        /// <summary>
        /// The recent files list of the window and its file menu: one for the application, made on
        /// first use by CreateRecentFilesViewModel.
        /// </summary>
        public RecentFilesViewModel RecentFilesViewModel => this.recentFilesViewModel ??= this.CreateRecentFilesViewModel();

        public UpgradeButtonViewModel UpgradeButtonVM
        {
            get
            {
                return this._upgradeButtonVM;
            }
        }

        protected IGA4Analytics GA4Analytics
        {
            get
            {
                // The first read resolves IGA4Analytics and keeps it, and later reads return the
                // same instance. PrepareWindowViewModel does not use this property; it resolves
                // its own instance from the locator.
                if (this.gA4Analytics == null)
                {
                    this.gA4Analytics = ServiceLocator.Current.GetInstance<IGA4Analytics>();
                }
                return this.gA4Analytics;
            }
        }

        /// <summary>
        /// Default factory behind the RecentFilesViewModel property; override it to build the list
        /// another way. Because the property stores the result with ??=, this runs once per
        /// instance as long as it returns non-null.
        /// </summary>
        protected virtual RecentFilesViewModel CreateRecentFilesViewModel()
        {
            return ServiceLocator.Current.GetInstance<RecentFilesViewModel>();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // These steps run before base.OnStartup, so settings, click analytics and the message
            // hook are set up before WPF raises the Startup event to subscribers.
            RunLocalStorageSettingsEarlyInitializationInBackground();
            // The checkpoint is recorded as soon as the previous call returns, so it marks the end
            // of that call's synchronous work only.
            AppStartupInfo.RecordCheckpoint("LocalStorageSettings init end");
            RegisterClickAnalytics();
            try
            {
                // The session-end manager is cast to IWindowsMessageHandler and registered before
                // Start, so the handler is in place when the hook begins. A resolution or cast
                // failure is logged, and startup continues without the hook.
                IWindowsMessageHook messageHook = ServiceLocator.Current.GetInstance<IWindowsMessageHook>();
                ISessionEndManager sessionEndManager = ServiceLocator.Current.GetInstance<ISessionEndManager>();
                messageHook.RegisterHandler((IWindowsMessageHandler)sessionEndManager);
                messageHook.Start();
                Log.WriteRelease("EldaNix", "WindowsMessageHook started");
            }
            catch (Exception ex)
            {
                Log.WriteError("EldaNix", ex.ToString());
            }
            // Runs after the hook attempt, whether that attempt succeeded or failed.
            base.OnStartup(e);
        }

        protected virtual void RunLocalStorageSettingsEarlyInitializationInBackground()
        {
            // Only resolves the type and discards the instance. Any work comes from its
            // construction through the container.
            ServiceLocator.Current.GetInstance<LocalStorageSettingsEarlyInitialization>();
        }

        protected void RegisterClickAnalytics()
        {
            // Resolves the registrar and registers at once. Unlike the hook setup in OnStartup, an
            // exception here is not caught and propagates to the caller.
            ServiceLocator.Current.GetInstance<IClickAnalyticsRegistrar>().RegisterClickAnalytics();
        }

        protected void RunManagementService()
        {
            // Fire-and-forget: the launch task is not awaited, and its errors go to
            // ErrorHandler.DoNothing. The caller therefore continues immediately, a failed launch
            // is not reported, and the default token means the launch cannot be cancelled from
            // here.
            ServiceLocator.Current.GetInstance<IProcessLauncher>()
                .LaunchIfNotAlreadyRunningAsync(ProcessType.ManagementService, default(CancellationToken))
                .Forget(ErrorHandler.DoNothing);
        }

        protected async Task StartupSetup()
        {
            try
            {
                // Any exception from setup is logged and sent as telemetry, then swallowed, so the
                // returned task does not fault because of a setup error.
                await ServiceLocator.Current.GetInstance<IStartupSetup>().Setup();
            }
            catch (Exception ex)
            {
                Log.WriteRelease("EldaNix", $"Startup setup failed with error: {ex}");
                MsTelemetry.Instance.SendException("Startup setup failed.", ex, null, null, false);
            }
        }

        protected bool GetIsFirstModuleLaunch()
        {
            bool isFirstModuleLaunch = false;
            try
            {
                ServiceLocator.Current.GetInstance<IApplicationSettingsRepository>().ReadWriteAtomic((IModuleFirstStartupDate moduleSettings) =>
                {
                    // An unset Date still holds default(DateTime), which marks a module that has
                    // never started. Example: on fresh settings the Date is default, so it is
                    // stamped with UtcNow and the result is true. On the next launch the Date is
                    // set, so the result is false.
                    if (moduleSettings.Date == default(DateTime))
                    {
                        moduleSettings.Date = DateTime.UtcNow;
                        isFirstModuleLaunch = true;
                    }
                });
            }
            catch
            {
            }
            // If resolution or the atomic update throws, the error is swallowed without logging,
            // and the method reports false, meaning not a first launch.
            return isFirstModuleLaunch;
        }

        protected void RecordActivationNotificationLaunch(bool isFirstAppLaunch)
        {
            try
            {
                ServiceLocator.Current.GetInstance<ISharedSettingsRepository>().ReadWriteAtomic((IActivationNotificationSettings activationSettings) =>
                {
                    // TrackingStartedUtc is written only once. While it is still default,
                    // HadPriorHistory records the opposite of isFirstAppLaunch (true gives false)
                    // and tracking starts now. Later calls leave both values as they are.
                    if (activationSettings.TrackingStartedUtc == default(DateTime))
                    {
                        activationSettings.HadPriorHistory = !isFirstAppLaunch;
                        activationSettings.TrackingStartedUtc = DateTime.UtcNow;
                    }
                    // Refreshed on every call, but only when the running application is an
                    // OfficeDocumentApplication. Other derived applications never change
                    // LastAppLaunchedUtc.
                    if (this is OfficeDocumentApplication)
                    {
                        activationSettings.LastAppLaunchedUtc = DateTime.UtcNow;
                    }
                });
            }
            catch (Exception ex)
            {
                Log.WriteError("EldaNix", ex.ToString());
            }
        }

        protected virtual bool LogIn(IBrivoViaService brivoViaService)
        {
            // The dialog is shown only for an existing user who is not logged in. With no user at
            // all, nothing is shown and the method returns false.
            if (brivoViaService.User != null && !brivoViaService.User.IsLogged)
            {
                var parameters = new LoginDialogParameters("EvdeRelMandatoryLogin");
                ServiceLocator.Current.GetInstance<IDialogsService>().ShowLoginDialogAndActivateAfterLoaded(parameters);
            }
            // User is read again after the dialog call, so the result reflects the login state at
            // that point rather than before the dialog.
            IUser user = brivoViaService.User;
            return user != null && user.IsLogged;
        }

        public bool FeatureIsLocked(string featureId)
        {
            LockedFeatureDialogResult lockedFeatureDialogResult = this.LockedFeaturesDialogService.ShowLockedFeatureDialogIfNeeded(featureId, null, TriggeredBySource.FromFrameworkIsLocked);
            // Returns true only when the dialog was displayed and Continue is false. Examples: not
            // displayed gives false, so the feature is usable; displayed with Continue true also
            // gives false; displayed with Continue false gives true.
            return lockedFeatureDialogResult.IsDisplayed && !lockedFeatureDialogResult.Continue;
        }

        public void NotifyLoadingCompleted()
        {
            // The delegate is copied to a local before the null check, so a handler removed
            // between the check and the call cannot cause a NullReferenceException.
            EventHandler<EventArgs> loadingCompleted = this.LoadingCompleted;
            if (loadingCompleted == null)
            {
                return;
            }
            loadingCompleted(this, EventArgs.Empty);
        }

        public void EnableCallOuts()
        {
            // Starts EnableCallOutsAsync without awaiting it. Failures are passed to a new Logger
            // instead of being rethrown to the caller.
            this.EnableCallOutsAsync().Forget(new MiraLor.Logging.Logger());
        }

        public async Task EnableCallOutsAsync()
        {
            // When callouts are disabled in configuration, the task completes at once and the
            // popup service is never resolved.
            if (MiraLor.AppConfiguration.CalloutsEnabled)
            {
                IPendingPopupService service = ServiceLocator.Current.GetInstance<IPendingPopupService>();
                await service.EnablePopups();
            }
        }

        /// <summary>
        /// These setters write process-wide statics. Calling one again overwrites the earlier value
        /// for every instance.
        /// </summary>
        protected static void SetApplicationName(string name)
        {
            EldaNix.applicationName = name;
        }

        protected static void SetApplicationID(ApplicationID appID)
        {
            // Storing a nullable with a value marks the ID as set, after which the ApplicationID
            // property stops throwing.
            EldaNix.applicationID = new ApplicationID?(appID);
        }

        protected static void SetApplicationIconName(string name)
        {
            EldaNix.applicationIconName = name;
        }

        protected static void SetDefaultFileTypeIconName(string fileTypeIconName)
        {
            EldaNix.defaultFileTypeIconName = fileTypeIconName;
        }

        protected virtual void SetShutdownMode()
        {
            // By default the application shuts down when its last window closes. Derived
            // applications override this to choose another mode.
            ShutdownMode = ShutdownMode.OnLastWindowClose;
        }

        protected void IncreaseProductLaunchesCounter()
        {
            // Each call raises three separate counters by one: the rate-product provider's
            // counter, the RateUs counter in shared settings and the user-research counter in
            // shared settings. The two shared-settings updates are separate atomic writes, so if
            // the second throws, the first has already been applied.
            ServiceLocator.Current.GetInstance<IRateProductSettingsProvider>().ProductLaunches++;
            var sharedSettings = global::CommonServiceLocator.ServiceLocator.Current.GetInstance<ISharedSettingsRepository>();
            sharedSettings.ReadWriteAtomic((IRateUsSettings settings) =>
            {
                settings.ProductLaunches++;
            });
            // The mark comes after the RateUs increment and before the user-research one. An
            // exception in any earlier step means the mark is never made.
            HappyFlowLaunchState.MarkCounted();
            sharedSettings.ReadWriteAtomic((IUserResearchSettings settings) => { settings.ProductLaunches++; });
        }

        protected void InitAnalytics(bool isFirstSession, bool isMsiRedirect)
        {
            AnalyticsClient analyticsClient = ServiceLocator.Current.GetInstance<AnalyticsClient>();
            MSGA4AnalyticsImpl msGa4Analyticsimpl = ServiceLocator.Current.GetInstance<MSGA4AnalyticsImpl>();
            // The int returned by IsInstallDataAutoGenerated is passed on unchanged as the
            // installation type to both tracking calls.
            int installationType = ServiceLocator.Current.GetInstance<IInstallDataRegistries>().IsInstallDataAutoGenerated();
            bool msiDetected = this.IsMsiDetected();
            // TrackFirstOpen is sent only when isFirstSession is true. TrackAppStart is sent on
            // every call with the same installation type and MSI flags.
            if (isFirstSession)
            {
                msGa4Analyticsimpl.TrackFirstOpen(installationType, msiDetected, isMsiRedirect);
            }
            msGa4Analyticsimpl.TrackAppStart(installationType, msiDetected, isMsiRedirect);
            // Tracking resumes whenever the application is activated and pauses whenever it is
            // deactivated. These handlers are added on each call to InitAnalytics and are not
            // removed here.
            Activated += delegate (object s, EventArgs e)
            {
                analyticsClient.ResumeTracking();
            };
            Deactivated += delegate (object s, EventArgs e)
            {
                analyticsClient.PauseTracking();
            };
            // UET setup runs last and catches its own errors, so it cannot abort the analytics
            // already started above.
            this.InitUetTracking();
        }

        private void InitUetTracking()
        {
            try
            {
                // The tracker is initialized only when the EULA no longer needs to be displayed;
                // otherwise it stays uninitialized for this run. Resolution and initialization
                // errors are logged and swallowed.
                if (!ServiceLocator.Current.GetInstance<IEulaAdmission>().ShouldDisplay())
                {
                    ServiceLocator.Current.GetInstance<IUetTracker>().Initialize();
                }
            }
            catch (Exception ex)
            {
                Log.WriteError("EldaNix", ex.ToString());
            }
        }

        /// <summary>
        /// Hook that lets derived applications change how the window is shown. ShowMainWindow then
        /// brings it to the front and activates it.
        /// </summary>
        protected virtual void ShowMainWindowOverride()
        {
            this.MainWindow.Show();
        }

        /// <summary>
        /// Passed to TrackMainWindowOpened. It is null by default, and derived applications
        /// override it to report true or false.
        /// </summary>
        protected virtual bool? OpensDocumentsInTabs
        {
            get
            {
                return null;
            }
        }

        protected virtual void ShowMainWindow()
        {
            this.ShowMainWindowOverride();

            // Setting Topmost on and straight back off brings the window to the front of the
            // z-order without leaving it pinned above other windows. Activate then gives it focus.
            MainWindow.Topmost = true;
            MainWindow.Topmost = false;

            MainWindow.Activate();

            // The timing is logged but not sent to analytics here. The separate main-window event
            // goes to GA4 on the next line.
            TrackStartupTime("MainWindowOpened", false);
            GA4Analytics.TrackMainWindowOpened(OpensDocumentsInTabs);
        }

        protected void KillSplashScreen()
        {
            // Only raises LoadingCompleted; this class does nothing else at this point.
            this.NotifyLoadingCompleted();
        }

        protected void EldaNix_SessionEnding(object sender, SessionEndingCancelEventArgs e)
        {
            Log.WriteRelease("EldaNix", $"Session ending, reason: {e.ReasonSessionEnding}");
            try
            {
                // Sets the flag that IsSessionEnding later reads. If the manager cannot be
                // resolved, the error is logged and the flag stays unset.
                ServiceLocator.Current.GetInstance<ISessionEndManager>().IsSessionEnding = true;
            }
            catch (Exception ex)
            {
                Log.WriteError("EldaNix", ex.ToString());
            }
        }

        protected void TrackStartupTime(string action, bool sendAnalytics)
        {
            // On an embedded tab launch, the three main-window stages are neither logged nor sent.
            // Every other action goes through as normal.
            if (EmbeddedTabContent.IsEmbeddedTabLaunch)
            {
                switch (action)
                {
                    case "MainWindowCreating":
                    case "MainWindowInitialized":
                    case "MainWindowOpened":
                        return;
                }
            }
            // The elapsed time is read before the optional analytics call. Example: with
            // sendAnalytics false, only the action and this elapsed value are logged.
            var elapsed = ProcessStartupInfo.TimeSinceProcessStart;
            if (sendAnalytics)
            {
                GA4Analytics.TrackTimeSinceProcessStart(action);
            }
            MSLog.LogStartupTime(action, elapsed);
        }

        protected MSWindow PrepareMainWindow(StartupEventArgs e)
        {
            Log.WriteDebug("EldaNix", "PrepareMainWindow start");
            Log.WriteDebug("EldaNix", "PrepareMainWindow creating window");

            // This stage and MainWindowInitialized, together with MainWindowOpened in
            // ShowMainWindow, are the actions that TrackStartupTime drops on an embedded tab
            // launch.
            TrackStartupTime("MainWindowCreating", false);

            // Resources are initialized before the derived CreateWindow runs, so they are in place
            // when the window is built.
            InitializeResources();

            var window = CreateWindow();

            TrackStartupTime("MainWindowInitialized", false);

            Log.WriteDebug("EldaNix", "PrepareMainWindow window ready");
            Log.WriteDebug("EldaNix", "PrepareMainWindow creating view model");

            // The collaboration interactions take the window, so the view model can only be built
            // after CreateWindow has returned.
            var collaborationUI = new CollaborationUIInteractions(window);
            PrepareWindowViewModel(collaborationUI);

            Log.WriteDebug("EldaNix", "PrepareMainWindow view model ready");
            // WindowViewModel was just set by PrepareWindowViewModel, and this assignment attaches
            // that same instance to the window.
            window.ViewModel = WindowViewModel;

            return window;
        }

        protected void PrepareWindowViewModel(ICollaborationUIInteractions collaborationUI)
        {
            // Every dependency is resolved here from ServiceLocator.Current. A missing
            // registration therefore throws out of this method before CreateViewModel runs, and
            // WindowViewModel keeps its earlier value.
            IEventAggregator messenger = GetMessenger();
            IMessenger messageHandler = ServiceLocator.Current.GetInstance<IMessenger>();
            IBanderolsViewModel banderolsViewModel = ServiceLocator.Current.GetInstance<IBanderolsViewModel>();
            IRecoveryFilesManager recoveryFilesManager = ServiceLocator.Current.GetInstance<IRecoveryFilesManager>();
            IFileSystem fileSystem = ServiceLocator.Current.GetInstance<IFileSystem>();
            IAutoSaveConfigurationProvider autoSaveConfigurationProvider = ServiceLocator.Current.GetInstance<IAutoSaveConfigurationProvider>();
            IDialogsService dialogsService = ServiceLocator.Current.GetInstance<IDialogsService>();
            IRateUsConfigurationProvider rateUsConfigurationProvider = ServiceLocator.Current.GetInstance<IRateUsConfigurationProvider>();
            InfoPopupSettingsService infoPopupSettingsService = ServiceLocator.Current.GetInstance<InfoPopupSettingsService>();
            IUpdateChannelStore updateChannelStore = ServiceLocator.Current.GetInstance<IUpdateChannelStore>();
            ISharedSettingsRepository sharedSettingsRepository = ServiceLocator.Current.GetInstance<ISharedSettingsRepository>();
            IAbandonedCartActivator abandonedCartActivation = ServiceLocator.Current.GetInstance<IAbandonedCartActivator>();
            IPromoPlansActivator promoPlansActivation = ServiceLocator.Current.GetInstance<IPromoPlansActivator>();
            AvatarViewModel avatarViewModel = ServiceLocator.Current.GetInstance<AvatarViewModel>();
            var surveyDuringUsageSettingsService = ServiceLocator
                .Current
                .GetInstance<ISurveyDuringUsageSettingsProvider>();
            var surveyDisplayManager = ServiceLocator.Current
                .GetInstance<ISurveyDuringUsageDisplayManager>();
            var ga4Analytics = ServiceLocator.Current.GetInstance<IGA4Analytics>();
            IDeploymentContext fileArgsHelper = ServiceLocator.Current.GetInstance<IDeploymentContext>();
            ICloudDataManager cloudDataManager = ServiceLocator.Current.GetInstance<ICloudDataManager>();
            ITelemetry telemetryService = ServiceLocator.Current.GetInstance<ITelemetry>();
            // Func entries defer creation: the view model receives factories and decides when to
            // call them, instead of instances resolved now.
            Func<IProfileImages> getProfileImages = ServiceLocator.Current.GetInstance<Func<IProfileImages>>();
            Func<IRateProductService> getRateProductService = ServiceLocator.Current.GetInstance<Func<IRateProductService>>();
            var userResearch = ServiceLocator.Current.GetInstance<IUserResearchService>();
            var engagementSessionState = ServiceLocator.Current.GetInstance<IEngagementDialogsSessionState>();
            var happyFlowProcessor = ServiceLocator.Current.GetInstance<IHappyFlowProcessor>();
            var fileTransfer = ServiceLocator.Current.GetInstance<IHttpFileTransfer>();
            var telreZo = ServiceLocator.Current.GetInstance<ITelreZoIntegration>();
            var brivoViaAppInfo = ServiceLocator.Current.GetInstance<BrivoViaAppInfo>();
            var installDataRegistries = ServiceLocator.Current.GetInstance<IInstallDataRegistries>();
            var officeSuiteUrlBuilder = ServiceLocator.Current.GetInstance<IOfficeSuiteUrlBuilder>();
            var themesManager = ServiceLocator.Current.GetInstance<IThemesManager>();
            var viewModeConfigurationProvider = ServiceLocator.Current.GetInstance<IViewModeConfigurationProvider>();
            var winbackActivator = ServiceLocator.Current.GetInstance<IWinbackActivator>();
            var appModeViewModel = ServiceLocator.Current.GetInstance<IApplicationModeViewModel>();
            var appMode = ServiceLocator.Current.GetInstance<IApplicationMode>();
            var brivoVia = ServiceLocator.Current.GetInstance<IBrivoViaService>();
            var getUser = ServiceLocator.Current.GetInstance<Func<UserInfo>>();
            var helpViewModel = ServiceLocator.Current.GetInstance<HelpCenterViewModel>();
            var deviceIdProvider = ServiceLocator.Current.GetInstance<IDeviceIdService>();
            var officeSuiteAppLinks = ServiceLocator.Current.GetInstance<IOfficeSuiteAppsLinksConfigProvider>();
            var restartRegister = ServiceLocator.Current.GetInstance<IApplicationRestartRegister>();
            var endSessionGuard = ServiceLocator.Current.GetInstance<ISessionEndTracker>();
            var accessPermissionsProvider = ServiceLocator.Current.GetInstance<Func<IDataShareService>>();
            var funcitonalitySupport = ServiceLocator.Current.GetInstance<IFunctionalitySupport>();
            var getRecentFolders = ServiceLocator.Current.GetInstance<Func<IRecentFoldersStorage>>();
            var getThemeSelector = ServiceLocator.Current.GetInstance<Func<IApplicationThemeSelector>>();
            var getAppSwitcher = ServiceLocator.Current.GetInstance<Func<IAppSwitcher>>();
            var getCelloViewModel = ServiceLocator.Current.GetInstance<Func<CelloReferralViewModel>>();
            // This instance is taken straight from the locator, not through the
            // RecentFilesViewModel property. An override of CreateRecentFilesViewModel therefore
            // does not change what the window view model receives.
            var recentFilesVM = ServiceLocator.Current.GetInstance<RecentFilesViewModel>();
            var feedbackUploads = ServiceLocator.Current.GetInstance<QuareFen.Feedback.IFeedbackUploadCoordinator>();

            // The arguments are positional, so any change must keep the order that the
            // OfficeWindowViewModelParams constructor declares. The dispatcher is created here
            // with new, not resolved from the locator.
            OfficeWindowViewModelParams viewModelParams = new OfficeWindowViewModelParams(
                messenger,
                messageHandler,
                banderolsViewModel,
                new MainThreadDispatcher(),
                recoveryFilesManager,
                fileSystem,
                collaborationUI,
                autoSaveConfigurationProvider,
                dialogsService,
                rateUsConfigurationProvider,
                avatarViewModel,
                sharedSettingsRepository,
                abandonedCartActivation,
                promoPlansActivation,
                infoPopupSettingsService,
                updateChannelStore,
                fileArgsHelper,
                telemetryService,
                cloudDataManager,
                surveyDuringUsageSettingsService,
                surveyDisplayManager,
                ga4Analytics,
                getProfileImages,
                getRateProductService,
                userResearch,
                engagementSessionState,
                happyFlowProcessor,
                fileTransfer,
                telreZo,
                brivoViaAppInfo,
                installDataRegistries,
                officeSuiteUrlBuilder,
                viewModeConfigurationProvider,
                winbackActivator,
                appModeViewModel,
                appMode,
                themesManager,
                brivoVia,
                getUser,
                helpViewModel,
                officeSuiteAppLinks,
                deviceIdProvider,
                restartRegister,
                endSessionGuard,
                accessPermissionsProvider,
                funcitonalitySupport,
                getRecentFolders,
                getThemeSelector,
                getAppSwitcher,
                getCelloViewModel,
                recentFilesVM)
            {
                // These three are set through the object initializer, not the constructor. The
                // sweeper and the first-open sender are resolved inline.
                FeedbackUploads = feedbackUploads,
                FeedbackSweeper = ServiceLocator.Current.GetInstance<QuareFen.Feedback.FeedbackFileSweeper>(),
                FileFirstOpenEventSender = ServiceLocator.Current.GetInstance<IFileFirstOpenEventSender>()
            };

            // The derived CreateViewModel turns the parameters into the concrete view model, which
            // is stored for PrepareMainWindow and OnExit.
            WindowViewModel = CreateViewModel(viewModelParams);
        }

        protected virtual QuareFen.Windows.CommandLine.ArgumentsParser CreateCommandLineArgumentParser(IEnumerable<string> startupProtocolsNames)
        {
            // Default parser built over the given protocol names. Derived applications override it
            // to parse arguments differently.
            return new CommandLineArgumentsParser(startupProtocolsNames);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Base OnExit runs first and raises Exit to subscribers. Then the window view model is
            // disposed (skipped if it was never created), and the shutdown disposables are
            // disposed last.
            base.OnExit(e);
            this.WindowViewModel?.Dispose();
            ServiceLocator.Current.GetInstance<ApplicationShutDownDisposables>().Dispose();
        }

        protected bool IsEvdeRel()
        {
            PartnerName partnerName;
            // True only when the partner provider yields a name and that name equals EvdeRel. When
            // TryProvide fails, the out value is ignored.
            return ServiceLocator.Current.GetInstance<IPartnerProvider>().TryProvide(out partnerName) && partnerName == PartnerName.EvdeRel;
        }

        protected IEventAggregator GetMessenger()
        {
            return ServiceLocator.Current.GetInstance<IEventAggregator>();
        }

        /// <summary>
        /// Resolves everything from the serviceLocator argument, not from ServiceLocator.Current.
        /// The store is passed as a factory, and a new Logger, the shared MsTelemetry instance and
        /// the app ID from BrivoViaAppInfo complete the arguments.
        /// </summary>
        protected ISingleSign CreateSingleSign(global::CommonServiceLocator.IServiceLocator serviceLocator)
        {
            var loginDataHandler = serviceLocator.GetInstance<MiraLor.Controls.Dialogs.Login.ILoginDataHandler>();
            BrivoViaAppInfo brivoViaAppInfo = serviceLocator.GetInstance<BrivoViaAppInfo>();
            var singleSignStore = serviceLocator.GetInstance<Func<IObservableSingleSignStore>>();
            var dispatcher = serviceLocator.GetInstance<IDispatcher>();
            var brivoViaService = serviceLocator.GetInstance<IBrivoViaService>();
            return new MiraLor.SingleSign.SingleSign(
               singleSignStore,
               brivoViaService,
               loginDataHandler,
               dispatcher,
               new MiraLor.Logging.Logger(),
               MsTelemetry.Instance,
               brivoViaAppInfo.AppId);
        }

        private static void WarmupBackgroundServices()
        {
            QuareFen.Windows.WinRT.PublisherStorageFolder.Warm();
            DeploymentContext.Warm();
        }

        /// <summary>
        /// Initialize the shared styles, before the derived application starts to prepare its window.
        /// </summary>
        private void InitializeCommonStyles()
        {
            ResourceDictionary resourceDictionary = new();
            // The absolute pack URI points into the OfficeSuite assembly. WPF loads the dictionary
            // when Source is set, so a missing resource throws here, inside the constructor.
            resourceDictionary.Source = new System.Uri("pack://application:,,,/OfficeSuite;component/loginwindowstyle.xaml", System.UriKind.Absolute);
            // Merging the dictionary into the application resources makes its styles available to
            // every window of this application.
            Resources.MergedDictionaries.Add(resourceDictionary);
        }

        protected virtual bool IsMsiDetected()
        {
            // A new checker is built on each call. Derived applications can override the whole
            // check.
            InstallationChecker installationChecker = new InstallationChecker(new QuarefenRegistries());
            // Only the desktop (MSI) deployment counts here.
            return installationChecker.IsOfficeSuiteInstalled(DeploymentType.Desktop);
        }
    }
}
