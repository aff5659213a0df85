/*
 * Entry type of the WPF organizer app, built on the base class EldaNix. The static and instance
 * constructors set process-wide switches, build the dependency container, configure Cef and
 * resolve the services used later. OnStartup hands off to StartupAsync, which reads command-line
 * switches, selects the UI language, queues preload tasks in preloadActions, runs the mail
 * application, and starts the RPC server and a named-event listener loop before showing the start
 * window. After that, IWindowsManager events drive the app: MainWindowCreated builds and attaches
 * the window view model, and MainWindowShown awaits the preload tasks and runs the post-load
 * steps. Shutdown and OnExit tear these pieces down in order.
 */
using CommonServiceLocator;
using CommunityToolkit.Mvvm.Messaging;
using QuareFen;
using QuareFen.Configuration.Installer;
using QuareFen.Constants;
using QuareFen.Constants.AppInfo;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Diagnostics;
using QuareFen.Feedback;
using QuareFen.Logging;
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.DeviceIdentification;
using MiraLor.EventArguments;
using QuareFen.Telemetry;
using QuareFen.Utils;
using QuareFen.Wpf.Controls.Popups;
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.Themes;
using QuareFen.Windows;
using QuareFen.Windows.ApplicationRestart;
using QuareFen.Windows.SessionManagement;
using OfficeSuite.Cef;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Localization;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Wpf.Utils;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.App.Commands;
using OfficeSuite.Organizer.App.Configuration;
using OfficeSuite.Organizer.App.Config;
using OfficeSuite.Organizer.App.Core;
using OfficeSuite.Organizer.App.Windows.Services;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Rpc.CommandService;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Events;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.BrivoVia.FileTransfer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using OfficeSuite.Framework;
using DefaultMailClientCheckEventArgs = GalreRex.Mail.Wpf.Utils.DefaultMailClientCheckEventArgs;
using ILogger = QuareFen.Core.Contracts.Interfaces.ILogger;


namespace OfficeSuite.Organizer.App
{
    public partial class App : MiraLor.EldaNix
    {
        /// <summary>
        /// Owns the service provider below. OnExit disposes it and sets it to null as its last
        /// step, so nothing may resolve services through it after that.
        /// </summary>
        private IRegistrationContainer registrationContainer;
        /// <summary>
        /// Main resolver for the whole class. Some methods also resolve through
        /// ServiceLocator.Current.
        /// </summary>
        private readonly OfficeSuite.DependencyInjection.IServiceProvider serviceProvider;
        private bool asyncShutdownCheck;
        /// <summary>
        /// Set from the --disableAlarms switch in StartupAsync. When it is true,
        /// WindowManager_MainWindowShown never enables or opens the alarms window.
        /// </summary>
        private bool disableAlarms;

        /// <summary>
        /// Runs once, before the first App instance is built, so these process-wide settings hold
        /// before the container, SQLite or any window exists.
        /// </summary>
        static App()
        {
            // Raises the per-endpoint limit on concurrent connections to 100 for
            // ServicePoint-based HTTP requests. It applies only to ServicePoints created after
            // this line.
            ServicePointManager.DefaultConnectionLimit = 100;

            //  this will stop System.Data.SQLite from looking for native library sqlite3.dll into the application folder
            Environment.SetEnvironmentVariable("No_SQLiteFunctions", "true");

            //  this will stop System.Data.SQLite from looking for xml.config while is being used
            Environment.SetEnvironmentVariable("No_SQLiteXmlConfigFile", "true");

            //  this will make sure that System.Data.SQLite won't utilize PreLoad option 
            //  1) it will not use the native dll from the application directory 
            //  2) it will not terminate the application if the native dll is not found
            Environment.SetEnvironmentVariable("No_PreLoadSQLite", "true");

            // Records the thread that first touches App, which runs this static constructor, as
            // DataContext's main thread.
            DataContext.MainThreadId = Thread.CurrentThread.ManagedThreadId;

            // The served System.Data.SQLite (2.0.4) has no SQLiteConfig.ThrowOnDisposed switch: a
            // disposed connection or command used again during shutdown throws as the package does.

            // Turn off binding failures
            System.Diagnostics.PresentationTraceSources.DataBindingSource.Switch.Level = System.Diagnostics.SourceLevels.Off;
            // A class handler on UIElement sees every AccessKeyPressed event in the app, so
            // OnAccessKeyPressed can filter access keys globally.
            EventManager.RegisterClassHandler(typeof(UIElement),
                AccessKeyManager.AccessKeyPressedEvent, new AccessKeyPressedEventHandler(OnAccessKeyPressed));
        }

        /// <summary>
        /// The order matters: the container must exist before any service is resolved, and the
        /// checkpoints around it record how long dependency setup takes.
        /// </summary>
        public App() : base("ElranexMail")
        {
            AppStartupInfo.RecordCheckpoint("Application constructor started");
            SetApplicationID(MiraLor.ApplicationID.Mail);
            // Must exist before StartupAsync adds tasks to it and before
            // WindowManager_MainWindowShown awaits them.
            preloadActions = new List<Task>();

            AppStartupInfo.RecordCheckpoint("DependencyConfig.Setup started");
            registrationContainer = DependencyConfig.CreateServiceProvider();
            serviceProvider = registrationContainer.ServiceProvider;
            AppStartupInfo.RecordCheckpoint("DependencyConfig.Setup completed");

            // StartupAsync and other methods resolve IGlobalSettings again instead of reading this
            // field.
            globalSettings = serviceProvider.GetService<IGlobalSettings>();
            var appConfigSettings = serviceProvider.GetService<IAppConfigSettings>();
            analytics = serviceProvider.GetService<IOrganizerAnalytics>();

            uiApplication = serviceProvider.GetService<IUIApplication>();
            // Initialized here but only run later in StartupAsync, after the UI language has been
            // chosen.
            uiApplication.Initialize();

            // Cef receives its settings here, well before StartupAsync calls
            // CefLoader.EnsureInitialized. OnExit later calls CefLoader.Unload. The log file comes
            // from the global settings; the debugging port and the log severity come from the app
            // configuration.
            CefLoader.Setup(new CefAppSettings
            {
                CachePath = MiraLor.PathConstants.CefCachePath,
                RemoteDebuggingPort = appConfigSettings.CefRemoteDebuggingPort,
                LogFile = globalSettings.BrowserProcessLogFilePath,
                LogSeverity = appConfigSettings.CefLogSeverity,
                UncaughtExceptionStackSize = 999,
            });

            // Logger is read here, so the handler gets a NullLogger if ServiceLocator has no
            // provider yet.
            globalExceptionHandler = new GlobalExceptionHandler(this, Logger);
            AppStartupInfo.RecordCheckpoint("Application constructor completed");
        }

        /// <summary>
        /// Each access resolves through ServiceLocator again. Whether that returns the same
        /// instance depends on how the type is registered.
        /// </summary>
        public override MiraLor.LockedFeatures.ILockedFeatures LockedFeatures => ServiceLocator.Current.GetInstance<MiraLor.LockedFeatures.ILockedFeatures>();

        public override MiraLor.Controls.Dialogs.TipOfTheDay.ITipsOfTheDay TipsOfTheDay => ServiceLocator.Current.GetInstance<MiraLor.Controls.Dialogs.TipOfTheDay.ITipsOfTheDay>();

        /// <summary>
        /// Resolved on every access. Until ServiceLocator has a location provider, callers get a
        /// NullLogger instead of a container lookup, so early calls are discarded.
        /// </summary>
        private OfficeSuite.Framework.ILogger Logger
        {
            get
            {
                if (!ServiceLocator.IsLocationProviderSet)
                {
                    return new OfficeSuite.Framework.NullLogger();
                }
                else
                {
                    return serviceProvider.GetService<OfficeSuite.Framework.ILogger>();
                }
            }
        }

        /// <summary>
        /// Acts only on unhandled presses with no scope whose target is null or a Label. Example:
        /// pressing F with no modifiers on a Label clears the target and marks the event handled,
        /// so no access key fires. Alt+F is left to normal routing.
        /// </summary>
        private static void OnAccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            if (!e.Handled && e.Scope == null)
            {
                if (e.Target == null || e.Target is Label)
                {
                    // Set Focus on access key element
                    if ((Keyboard.Modifiers & ModifierKeys.Alt) != ModifierKeys.Alt)
                    {
                        //If the ALT key is not held down, don't show as we type KeyTips
                        e.Target = null;
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// An async void handler. It unsubscribes itself first, so the post-load sequence runs only
        /// for the first MainWindowShown.
        /// </summary>
        private async void WindowManager_MainWindowShown(object sender, WindowEventArgs e)
        {
            windowManager.MainWindowShown -= WindowManager_MainWindowShown;

            // this should be called only after the main windows is shown to the user.
            TrackStartupTime("MainWindowOpened", true);

            Logger.LogInfo("MailApplication GoOnline started");
            // The initial account synchronization is started without waiting. The two log lines
            // mark when it was started, not when it completed.
            TaskExtensions.Forget(application.InitialAccountSynchronization(), Logger);
            Logger.LogInfo("MailApplication GoOnline completed");

            // Waits for every preload task that StartupAsync queued, such as BrivoVia init and
            // trial availability, then clears the list. If any task faults, WhenAll throws and the
            // remaining steps in this handler are skipped.
            await Task.WhenAll(preloadActions);
            preloadActions.Clear();

            await serviceProvider.GetService<MiraLor.Utils.FirstStartUpDataProvider.IClientInstalledDataSender>().RequestSend();

            // StartupAsync stores the raw index of the switch here; -1 means the switch was
            // absent.
            if (showAbandonedPurchaseIndex != -1)
            {
                await serviceProvider.GetService<MiraLor.BrivoVia.Upgrade.IAbandonedCartActivator>().Activate();
            }

            if (showPlansFromCustomPromoIndex != -1)
            {
                await serviceProvider.GetService<MiraLor.BrivoVia.Upgrade.IPromoPlansActivator>().Activate();
            }

            // Null when CreateSingleSign threw during StartupAsync.
            if (singleSign != null)
            {
                await singleSign.Manage();
            }

            // Read before the post-load director is created, because the director receives this
            // flag.
            var isFirstModuleLaunch = GetIsFirstModuleLaunch();

            brivoViaReauthenticationService.StartAndPromptReauthenticationIfNeeded();

            // The reconnect dialog finishes before the account-change handlers are attached and
            // the banderol is first built.
            await serviceProvider.GetService<IGraphReconnectDialogWindowService>().ShowDialogAsync();

            // Weak subscriptions, so the application's events do not keep this handler's target
            // alive. Adding or removing an account rebuilds the reconnect banderol.
            WeakEventManager<IApplication, AccountEventArgs>.AddHandler(
                application,
                nameof(application.AccountAdded),
                Application_GraphReconnectAccountsChanged);
            WeakEventManager<IApplication, AccountEventArgs>.AddHandler(
                application,
                nameof(application.AccountRemoved),
                Application_GraphReconnectAccountsChanged);

            // Builds the banderol once for the current accounts; later changes arrive through the
            // handlers above.
            RefreshGraphReconnectBanderol();

            await serviceProvider.GetService<MiraLor.PostLoadActions.IPostLoadActionsDirectorFactory>().Create(FourLetterLanguageProvider.Instance.Code, isFirstModuleLaunch).Supervise();
            // Queued at ApplicationIdle, so migration and the calendar popup wait until the
            // dispatcher has no higher-priority work. The await waits for that callback to finish.
            await Dispatcher.InvokeAsync(MigrateAccountsAndShowCalendarPopup, System.Windows.Threading.DispatcherPriority.ApplicationIdle);

            // The default-mail-client prompt runs only when automatic dialogs are enabled.
            // ShowDefaultMailClientDialogIfNecessary also keeps it to once per process.
            if (MiraLor.AppConfiguration.AutoDialogsEnabled)
            {
                ShowDefaultMailClientDialogIfNecessary();
            }

            await EnableCallOutsAsync();
            // Waits five seconds after the callouts are enabled before touching the alarms window.
            await Task.Delay(5000);
            var alarmsOpenService = serviceProvider.GetService<IAlarmsWindowService>();
            // Without --disableAlarms, the alarms window is enabled, and it is shown only when at
            // least one alarm is pending.
            if(!disableAlarms)
            {
                alarmsOpenService.EnableAlarmsWindow = true;
                if (alarmsOpenService.AlarmsCount > 0)
                {
                    alarmsOpenService.ShowWindow(false);
                }
            }
        }

        /// <summary>
        /// Runs when the main window exists but is not yet visible. It gathers every dependency of
        /// OfficeWindowViewModelParams, builds the view model, attaches it to the window, and only
        /// then requests the service launch.
        /// </summary>
        private void StartWindowManager_MainWindowCreatedEventArgs(object? sender, WindowEventArgs e)
        {
            // our main window is created, but not yet shown to the user
            TrackStartupTime("MainWindowInitialized", false);

            // Services come from two resolvers: serviceProvider and ServiceLocator.Current.
            var recoveryFilesManager = serviceProvider.GetService<MiraLor.IRecoveryFilesManager>();
            var fileSystem = serviceProvider.GetService<MiraLor.FileSystemIO.IFileSystem>();
            var autoSaveConfigurationProvider = serviceProvider.GetService<MiraLor.TagManager.Providers.Collaboration.IAutoSaveConfigurationProvider>();
            var dialogService = serviceProvider.GetService<MiraLor.DialogServices.IDialogsService>();
            var rateUsConfigurationProvider = serviceProvider.GetService<MiraLor.TagManager.Providers.RateUs.IRateUsConfigurationProvider>();
            var avatar = serviceProvider.GetService<MiraLor.ViewModels.AvatarViewModel>();
            var popupSettingsService = serviceProvider.GetService<IPopupSettingsService>();
            var updateChannelStore = serviceProvider.GetService<MiraLor.AutoUpdate.IUpdateChannelStore>();
            var sharedSettingsRepository = ServiceLocator.Current.GetInstance<OfficeSuite.Settings.ISharedSettingsRepository>();
            var abandonedCartActivator = ServiceLocator.Current.GetInstance<MiraLor.BrivoVia.Upgrade.IAbandonedCartActivator>();
            var promoPlanActivator = ServiceLocator.Current.GetInstance<MiraLor.BrivoVia.Upgrade.IPromoPlansActivator>();
            var deploymentContext = ServiceLocator.Current.GetInstance<IDeploymentContext>();
            var telemetry = ServiceLocator.Current.GetInstance<ITelemetry>();
            var cloudDataManager = ServiceLocator.Current.GetInstance<MiraLor.Cloud.DataStorage.ICloudDataManager>();
            var surveyDuringUsageSettingsProvider = ServiceLocator.Current.GetInstance<MiraLor.Controls.SurveyDuringUsage.ISurveyDuringUsageSettingsProvider>();
            var surveyDuringUsageDisplayManager = ServiceLocator.Current.GetInstance<MiraLor.Controls.SurveyDuringUsage.ISurveyDuringUsageDisplayManager>();
            var ga4Analytics = ServiceLocator.Current.GetInstance<MiraLor.Utils.Analytics.IGA4Analytics>();
            // Entries wrapped in Func are factories, so the view model creates those instances
            // itself when it needs them.
            var profileImagesFactory = ServiceLocator.Current.GetInstance<Func<MiraLor.Cloud.IProfileImages>>();
            var rateProductServiceFactory = ServiceLocator.Current.GetInstance<Func<MiraLor.RateService.IRateProductService>>();
            var userResearchService = ServiceLocator.Current.GetInstance<MiraLor.UserProductResearchService.IUserResearchService>();
            var engagementDialogsSessionState = ServiceLocator.Current.GetInstance<MiraLor.DialogServices.IEngagementDialogsSessionState>();
            var happyFlowLauncher = serviceProvider.GetService<MiraLor.HappyFlow.IHappyFlowProcessor>();
            var telreZoIntegration = ServiceLocator.Current.GetInstance<MiraLor.Cloud.ITelreZoIntegration>();
            var httpFileTransfer = ServiceLocator.Current.GetInstance<IHttpFileTransfer>();
            var brivoViaAppInfo = ServiceLocator.Current.GetInstance<BrivoViaAppInfo>();
            var installDataRegistries = ServiceLocator.Current.GetInstance<IInstallDataRegistries>();
            var officeSuiteUrlBuilder = ServiceLocator.Current.GetInstance<MiraLor.OfficeSuiteUrl.IOfficeSuiteUrlBuilder>();
            var viewModeConfigurationProvider =
                ServiceLocator.Current
                    .GetInstance<MiraLor.TagManager.Providers.ViewMode.IViewModeConfigurationProvider>();
            var themesManager = ServiceLocator.Current.GetInstance<IThemesManager>();
            var winbackActivator = ServiceLocator.Current.GetInstance<MiraLor.Controls.Dialogs.Winback.IWinbackActivator>();
            var applicationModeViewModel = ServiceLocator.Current.GetInstance<MiraLor.AppMode.IApplicationModeViewModel>();
            var applicationMode = ServiceLocator.Current.GetInstance<MiraLor.AppMode.IApplicationMode>();
            var brivoViaService = ServiceLocator.Current.GetInstance<QuareFen.BrivoVia.IBrivoViaService>();
            var userInfo = ServiceLocator.Current.GetInstance<Func<MiraLor.BrivoVia.UserInfo>>();
            var helpCenterViewModel = ServiceLocator.Current.GetInstance<MiraLor.ViewModels.HelpCenterViewModel>();
            var deviceIdService = ServiceLocator.Current.GetInstance<IDeviceIdService>();
            var officeSuiteAppsLinksConfigProvider = ServiceLocator.Current.GetInstance<MiraLor.TagManager.Providers.AppLinks.IOfficeSuiteAppsLinksConfigProvider>();
            var appRestartRegister = ServiceLocator.Current.GetInstance<IApplicationRestartRegister>();
            var sessionEndTracker = ServiceLocator.Current.GetInstance<ISessionEndTracker>();
            var dataShareService = ServiceLocator.Current.GetInstance<Func<IDataShareService>>();
            var funcitionalitySupport = ServiceLocator.Current.GetInstance<MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport.IFunctionalitySupport>();
            var recentFoldersStorage = ServiceLocator.Current.GetInstance<Func<MiraLor.RecentFiles.RecentFileStorages.LocalStorage.IRecentFoldersStorage>>();
            var applicationThemeSelector = ServiceLocator.Current.GetInstance<Func<MiraLor.ViewModels.IApplicationThemeSelector>>();
            var appSwitcher = ServiceLocator.Current.GetInstance<Func<MiraLor.ViewModels.AppSwitcher.IAppSwitcher>>();
            var celloReferral = ServiceLocator.Current.GetInstance<Func<MiraLor.Referral.CelloReferralViewModel>>();
            var messenger = ServiceLocator.Current.GetInstance<IMessenger>();

            // Arguments are positional and must follow the constructor's parameter order. Two
            // slots receive null, and both the base messenger and the resolved IMessenger are
            // passed.
            var param = new MiraLor.ViewModels.OfficeWindowViewModelParams(
                base.GetMessenger(),
                messenger,
                serviceProvider.GetService<MiraLor.Banderols.UI.IBanderolsViewModel>(),
                new MiraLor.MainThreadDispatcher(),
                recoveryFilesManager,
                fileSystem,
                null,
                autoSaveConfigurationProvider,
                dialogService,
                rateUsConfigurationProvider,
                avatar,
                sharedSettingsRepository,
                abandonedCartActivator,
                promoPlanActivator,
                popupSettingsService,
                updateChannelStore,
                deploymentContext,
                telemetry,
                cloudDataManager,
                surveyDuringUsageSettingsProvider,
                surveyDuringUsageDisplayManager,
                ga4Analytics,
                profileImagesFactory,
                rateProductServiceFactory,
                userResearchService,
                engagementDialogsSessionState,
                happyFlowLauncher,
                httpFileTransfer,
                telreZoIntegration,
                brivoViaAppInfo,
                installDataRegistries,
                officeSuiteUrlBuilder,
                viewModeConfigurationProvider,
                winbackActivator,
                applicationModeViewModel,
                applicationMode,
                themesManager,
                brivoViaService,
                userInfo,
                helpCenterViewModel,
                officeSuiteAppsLinksConfigProvider,
                deviceIdService,
                appRestartRegister,
                sessionEndTracker,
                dataShareService,
                funcitionalitySupport,
                recentFoldersStorage,
                applicationThemeSelector,
                appSwitcher,
                celloReferral, null)
            {
                // These three properties are set after the constructor runs, through the object
                // initializer.
                FeedbackUploads = serviceProvider.GetService<IFeedbackUploadCoordinator>(),
                FeedbackSweeper = serviceProvider.GetService<FeedbackFileSweeper>(),
                FileFirstOpenEventSender = serviceProvider.GetService<QuareFen.BrivoVia.InAppEvents.IFileFirstOpenEventSender>()
            };

            // Goes through the CreateViewModel override, which returns a MailWindowViewModel.
            officeWindowViewModel = CreateViewModel(param);

            // The window must be a MiraLor.MSWindow; otherwise the as-cast yields null and setting
            // ViewModel throws.
            MainWindow = e.Window;
            (MainWindow as MiraLor.MSWindow).ViewModel = officeWindowViewModel;
            // The service launch is requested only after the window has its view model.
            serviceProvider.GetService<QuareFen.Core.IServiceLauncher>().RequestLaunch();
        }

        /// <summary>
        /// If the wizard created an account, the main window opens with the first account and the
        /// startup arguments. Any other outcome shuts down, because with explicit shutdown mode,
        /// closing the wizard alone would not end the process.
        /// </summary>
        private void StartWindowManager_AccountWizardWindowClosed(object? sender, AccountWizardWindowClosedEventArgs e)
        {
            if (e.WizardCompletionsType == AccountWizardCompletionType.AccountSuccessfullyCreated)
            {
                windowManager.ShowMainWindow(
                   GetDefaultMailAccount(),
                   applicationArgs);

                return;
            }

            Shutdown();
        }

        /// <summary>
        /// The app keeps running until Shutdown is called, however many windows are open. This is
        /// why the wizard-closed and failure paths call Shutdown themselves.
        /// </summary>
        protected override void SetShutdownMode()
        {
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
        }

        protected override MiraLor.MSWindow CreateWindow()
        {
            // The Organizer's windows come from IWindowsManager; EldaNix's PrepareMainWindow is not used here.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Called from StartWindowManager_MainWindowCreatedEventArgs with the params built there.
        /// </summary>
        protected override MiraLor.ViewModels.OfficeWindowViewModel CreateViewModel(MiraLor.ViewModels.IWindowViewModelParams windowViewModelParams)
        {
            return new MailWindowViewModel(windowViewModelParams);
        }


        /// <summary>
        /// StartupAsync assigns the result to Factory right after the controls manager is
        /// initialized.
        /// </summary>
        protected override MiraLor.MSFactoryCreater CreateMSFactoryCreater()
        {
            return new MailFactoryCreator();
        }

        /// <summary>
        /// base.OnStartup completes first. Because this override is async void, an exception
        /// rethrown by StartupAsync surfaces on the dispatcher and not to a caller.
        /// </summary>
        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            await StartupAsync(e);
        }

        private async Task StartupAsync(StartupEventArgs e)
        {
            // Used only to cancel the premium login. It is cancelled and disposed in the finally
            // of the main try block further down.
            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

            AppStartupInfo.RecordCheckpoint("Application.StartupAsync invoked");

            DebugHelper.DebugAssertFailed += DebugHelper_DebugAssertFailed;

            // The write result is taken as the first-startup flag, which feeds the activation
            // record and InitAnalytics.
            bool firstStartupDateWriteResult = new MiraLor.Utils.QuarefenRegistries()
                .TryWriteStartupDate(serviceProvider.GetService<MiraLor.Utils.FirstStartUpDataProvider.IFirstStartupDateTimeSeed>().GetUtc());

            bool isFirstStartup = firstStartupDateWriteResult;

            RecordActivationNotificationLaunch(isFirstStartup);

            IInstallDataRegistries installDataRegistries = serviceProvider.GetService<IInstallDataRegistries>();

            // Array.IndexOf returns -1 for a missing switch, and each value is the argument right
            // after its switch. Example: for the args --premiumEmail E --premiumPassword P, the
            // indexes are 0 and 2 and the values are E and P. If either switch is the last
            // argument, login is skipped silently.
            int premiumEmailIndex = Array.IndexOf(e.Args, "--premiumEmail");
            int premiumPasswordIndex = Array.IndexOf(e.Args, "--premiumPassword");
            int clearPremiumLoginData = Array.IndexOf(e.Args, "--clearPremiumLoginData");

            if (premiumEmailIndex != -1 && premiumPasswordIndex != -1)
            {
                if (e.Args.Length > premiumEmailIndex + 1 && e.Args.Length > premiumPasswordIndex + 1)
                {
                    string premiumEmail = e.Args[premiumEmailIndex + 1];
                    string premiumPassword = e.Args[premiumPasswordIndex + 1];
                    await serviceProvider.GetService<IPremiumLoginService>()!.Login(premiumEmail, premiumPassword, cancellationTokenSource.Token);
                }
            }
            else if (clearPremiumLoginData != -1)
            {
                serviceProvider.GetService<IPremiumLoginService>()!.ClearLoginData();
            }

            // Matching is exact and case-sensitive, because IndexOf uses string equality.
            int disableAlarmsIndex = Array.IndexOf(e.Args, "--disableAlarms");
            disableAlarms = disableAlarmsIndex != -1;

            int offlineModeIndex = Array.IndexOf(e.Args, "--offline");
            bool offlineMode = offlineModeIndex != -1;
            // Only compared with -1 later, in WindowManager_MainWindowShown.
            showAbandonedPurchaseIndex = Array.IndexOf(e.Args, "/show-abandoned-purchase");
            showPlansFromCustomPromoIndex = Array.IndexOf(e.Args, "/show-plans-fromcustompromo");

            bool isCalledByInstaller = Array.IndexOf(e.Args, "/msi-app-redirect") != -1;

            // Turns off menu popup animation for every menu in the app through the system resource
            // key.
            Resources.Add(SystemParameters.MenuPopupAnimationKey, PopupAnimation.None);

            // Stays false until the controls manager is initialized. OnExit calls base.OnExit only
            // when this is true.
            isInitialized = false;

            SetShutdownMode();
            applicationArgs = e.Args;

            MiraLor.ResourceManagement.ControlsManager.Initialize(new MailCommands(), string.Empty);
            isInitialized = true;
            Factory = CreateMSFactoryCreater();

            // localization
            MiraLor.Localization.IUILanguageStore uiLanguageStore = serviceProvider.GetService<MiraLor.Localization.IUILanguageStore>();
            ITelemetry telemetry = serviceProvider.GetService<ITelemetry>();
            var appResourcesProvider = serviceProvider.GetService<IAppResourcesProvider>();
            // The selected four-letter code is stored on the language provider and pushed to the
            // tag manager before uiApplication.Run and the font setup use it.
            var cultureSelector = new MiraLor.Localization.CultureSelector(
                uiLanguageStore,
                new MiraLor.Localization.UILanguageDefinitions(),
                appResourcesProvider,
                serviceProvider.GetService<ILogger>(),
                telemetry);
            var languageProvider = serviceProvider.GetService<FourLetterLanguageProvider>();
            languageProvider.Code = cultureSelector.Select();
            serviceProvider.GetService<MiraLor.TagManager.Providers.ITagManagerSetup>().UpdateLanguage(languageProvider.Code);

            // uiApplication
            uiApplication.Run();

            InitializeLanguageDependentUIFont(languageProvider.Code);

            // Any failure while reading the assembly name or version is swallowed, so logging the
            // version can never stop startup.
            try
            {
                AssemblyName assemblyName = Assembly.GetAssembly(GetType()).GetName();
                string assemblyVersion = ApplicationVersion.GetReconstructedVersion(assemblyName.Version).ToString();
                string assemblyTitle = assemblyName.Name;
                Log.WriteRelease("RenriNia", $"Started {assemblyTitle} Version: {assemblyVersion}");
            }
            catch (Exception)
            {
            }

            // The handler is attached before InitAsync starts, so user changes during init still
            // update the error-reporting email. The init task is not awaited here;
            // WindowManager_MainWindowShown awaits it through preloadActions.
            string brivoViaLanguage = new QuareFen.BrivoVia.BrivoViaLanguageProvider().GetLanguageOrDefault(languageProvider.Code);
            BrivoViaService brivoVia = ServiceLocator.Current.GetInstance<QuareFen.BrivoVia.BrivoViaService>();
            brivoVia.UserInfoChanged += BrivoVia_UserInfoChanged;
            // Kept in a field because WindowManager_MainWindowShown starts it and OnExit disposes
            // it.
            brivoViaReauthenticationService = ServiceLocator.Current.GetInstance<MiraLor.Authentication.BrivoViaReauthenticationService>();
            var brivoViaInitTask = brivoVia.InitAsync(brivoViaLanguage);
            preloadActions.Add(brivoViaInitTask);

            var deploymentContext = serviceProvider.GetService<IDeploymentContext>();
            var deploymentType = deploymentContext.DeploymentType;

            InitAnalytics(isFirstStartup, isCalledByInstaller);

            var trialAvailability = ServiceLocator.Current.GetInstance<MiraLor.Controls.Dialogs.Trial.TrialAvailability.ITrialAvailability>();
            var trialAvailabilityInitTask = trialAvailability.Init();
            preloadActions.Add(trialAvailabilityInitTask);

            RunManagementService();

            await StartupSetup();

            // BrivoVia init may still be running at this point, so the email can be empty; only a
            // non-empty email is passed on.
            string brivoViaEmail = brivoVia.User.Email;
            if (!string.IsNullOrEmpty(brivoViaEmail))
            {
                MiraLor.Utils.ErrorReporting.UpdateUserEmail(brivoViaEmail);
            }

            // The store connection runs only for Microsoft Store deployments and joins the preload
            // tasks.
            if (deploymentType.IsMicrosoftStore())
            {
                var connectTask = serviceProvider.GetService<MiraLor.WindowsStore.WindowsStoreConnect>().Init();
                preloadActions.Add(connectTask);
            }

            // A failure is logged as a warning and leaves singleSign null, which
            // WindowManager_MainWindowShown checks.
            try
            {
                singleSign = CreateSingleSign(ServiceLocator.Current);
            }
            catch (Exception e2)
            {
                Logger.LogWarn($"Failed to create SingleSign: {e2}");
            }

            _upgradeButtonVM = new MiraLor.ViewModels.UpgradeButtonViewModel(
                serviceProvider.GetService<MiraLor.Controls.Dialogs.Trial.TrialAvailability.ITrialAvailability>(),
                serviceProvider.GetService<MiraLor.BrivoVia.Upgrade.IUpgrader>(),
                serviceProvider.GetService<MiraLor.AppMode.IApplicationMode>());

            IncreaseProductLaunchesCounter();

            // Any exception in this block is logged, then Shutdown is called and the exception
            // rethrown. The finally releases the token source in every case.
            try
            {
                var globalSettings = serviceProvider.GetService<IGlobalSettings>();
                RegisterErrorReportingFiles();

                // All window-manager handlers are attached before RunAsync and ShowStartWindow, so
                // no window event is missed.
                windowManager = serviceProvider.GetService<IWindowsManager>()!;
                windowManager.AccountWizardWindowClosed += StartWindowManager_AccountWizardWindowClosed;
                windowManager.StartWindowShown += StartWindowManagerStartWindowShown;
                windowManager.MainWindowCreating += WindowManager_MainWindowCreating;
                windowManager.MainWindowCreated += StartWindowManager_MainWindowCreatedEventArgs;
                windowManager.MainWindowShown += WindowManager_MainWindowShown;

                application = serviceProvider.GetService<IMailApplication>();
                application.SetEnvironmentInfo(new OfficeSuite.Organizer.Core.EnvironmentInfo
                {
                    TempDirectoryWasCreatedOnStartup = uiApplication.TempDirectoryWasCreatedOnStartup
                });

                globalSettings = serviceProvider.GetService<IGlobalSettings>();

                AppStartupInfo.RecordCheckpoint("CefLoaded EnsureInitialized started");
                // Brings up Cef with the settings given in the constructor; the checkpoints record
                // how long this takes.
                CefLoader.EnsureInitialized();
                AppStartupInfo.RecordCheckpoint("CefLoaded EnsureInitialized completed");

                // Attached before RunAsync, so storage errors raised during the run are shown to
                // the user.
                application.StorageManagerError += Application_StorageManagerError;

                // Offline mode is set before RunAsync, so the run already starts offline.
                if (offlineMode)
                {
                    application.Settings.OfflineMode = true;
                }

                AppStartupInfo.RecordCheckpoint("Application.RunAsync started");
                await application.RunAsync();
                AppStartupInfo.RecordCheckpoint("Application.RunAsync completed");
                // The worker services (the mail indexer's process, the calendar's clock, meetings) start on the main thread.
                serviceProvider.GetService<OfficeSuite.Organizer.Core.ServiceInterfaces.Workers.IWorkersManager>().Activate();

                //create RPC service
                commandServiceServer = serviceProvider.GetService<CommandServiceServer>();
                // The RPC server loop runs on the thread pool without being awaited; startup
                // continues at once.
                TaskExtensions.Forget(Task.Run(async () => await commandServiceServer.RunAsync()), Logger);

                // The named-event listener starts after the RPC server.
                StartListeningForRpcEvents();

                // When IsEvdeRel is true and LogIn fails, startup stops with no start window.
                if (IsEvdeRel() && !LogIn(brivoVia))
                {
                    Shutdown();
                    return;
                }

                AppStartupInfo.RecordCheckpoint("Resource initialization started");
                InitializeResources();
                AppStartupInfo.RecordCheckpoint("Resource initialization completed");

                AppStartupInfo.RecordCheckpoint("windowManager.ShowStartWindow started");
                // Gets the first account, or null when there is none.
                windowManager.ShowStartWindow(GetDefaultMailAccount(), this.applicationArgs);
                AppStartupInfo.RecordCheckpoint("windowManager.ShowStartWindow completed");
            }
            catch (Exception x)
            {
                Logger.LogError(x);
                Shutdown();

                throw;
            }
            finally
            {
                // Runs whether startup succeeded or threw.
                cancellationTokenSource.Cancel();
                cancellationTokenSource.Dispose();
            }

            AppStartupInfo.RecordCheckpoint("Application.StartupAsync completed");
        }

        private void WindowManager_MainWindowCreating(object sender, EventArgs e)
        {
            TrackStartupTime("MainWindowCreating", false);
        }

        /// <summary>
        /// Logs the assertion's message and location, then the full current stack trace as a second
        /// entry.
        /// </summary>
        private void DebugHelper_DebugAssertFailed(object sender, DebugHelper.DebugEventArgs e)
        {
            Logger.LogError($"Debug.Assert Failed with message {e.Message} at {e.MemberName} in {e.SourceFilePath}:line {e.SourceLineNumber}");
            Logger.LogError(Environment.StackTrace);

        }

        private void StartWindowManagerStartWindowShown(object sender, EventArgs e)
        {
            // The start window becoming visible marks loading as complete.
            NotifyLoadingCompleted();
        }

        /// <summary>
        /// Removes any existing attention banderol before deciding again, so repeated calls never
        /// stack banderols. With no affected accounts, only the removal happens. Example: one
        /// account gives the single-account text with its MailAddress; three accounts give the
        /// plural text with the count 3.
        /// </summary>
        private void RefreshGraphReconnectBanderol()
        {
            var banderolsViewModel = serviceProvider.GetService<MiraLor.Banderols.UI.IBanderolsViewModel>();
            banderolsViewModel.RemoveBanderol<MiraLor.Banderols.UI.AttentionBanderol.AttentionBanderolViewModel>();

            var graphReconnectService = serviceProvider.GetService<OfficeSuite.Mail.Core.GraphMigration.IGraphMigrationService>();
            var affectedAccounts = graphReconnectService.GetAccountsNeedingReconnect();

            if (affectedAccounts.Count > 0)
            {
                string message = affectedAccounts.Count == 1
                    ? string.Format(OfficeStrings.OSM_GraphReconnectBanderolSingle, affectedAccounts[0].MailAddress)
                    : string.Format(OfficeStrings.OSM_GraphReconnectBanderolMultiple, affectedAccounts.Count);
                var actionName = OfficeStrings.OSM_GraphReconnectBanderolButton;

                // The button starts the reconnect flow without waiting for it.
                var attentionBanderol = new MiraLor.Banderols.UI.AttentionBanderol.AttentionBanderolViewModel(message, actionName,
                    () => TaskExtensions.Forget(ReconnectFromGraphBanderolAsync(), Logger));
                banderolsViewModel.AddBanderol(attentionBanderol, true);
            }
        }

        /// <summary>
        /// Reads the affected accounts again at click time, since they may have changed since the
        /// banderol was built. The banderol is refreshed afterwards in every case.
        /// </summary>
        private async Task ReconnectFromGraphBanderolAsync()
        {
            var graphReconnectService = serviceProvider.GetService<OfficeSuite.Mail.Core.GraphMigration.IGraphMigrationService>();
            var affectedAccounts = graphReconnectService.GetAccountsNeedingReconnect();

            if (affectedAccounts.Count > 0)
            {
                var reconnectDialogService = serviceProvider.GetService<IGraphReconnectDialogWindowService>();
                await reconnectDialogService.ReconnectAffectedAccountsAsync(affectedAccounts);
            }

            RefreshGraphReconnectBanderol();
        }

        private void Application_GraphReconnectAccountsChanged(object sender, AccountEventArgs eventArgs)
        {
            // Skipped once application shutdown has started, so account removals during shutdown
            // do not rebuild the banderol.
            if (!application.HasShutdownStarted)
            {
                RefreshGraphReconnectBanderol();
            }
        }

        /// <summary>
        /// Mail account migration is started without waiting. The calendar popup shows at most
        /// once: the setting is cleared after ShowDialog returns.
        /// </summary>
        private void MigrateAccountsAndShowCalendarPopup()
        {
            TaskExtensions.Forget(serviceProvider.GetService<IAccountMigrationService>().TryMigrateMailAccounts(), Logger);

            var appSettingsService = serviceProvider.GetService<IApplicationSettingsService>();
            if (appSettingsService.GetValue(ApplicationSettingsDefinitions.ShouldShowCalendarPopup))
            {
                serviceProvider.GetService<IWelcomeToCalendarPopupWindowService>().ShowDialog();
                appSettingsService.SetValue(ApplicationSettingsDefinitions.ShouldShowCalendarPopup, false);
            }
        }

        /// <summary>
        /// A fatal error uses the error caption and icon and ends the process with exit code 0 once
        /// the box is closed. A non-fatal error shows a warning and startup continues. Loading is
        /// marked complete before the modal box appears, and any exception here is only logged.
        /// </summary>
        private void Application_StorageManagerError(object sender, StorageManagerEventArgs eventArgs)
        {
            try
            {
                string caption = eventArgs.IsFatal ? OfficeStrings.OSM_DatabaseInitError : OfficeStrings.OSM_DatabaseInitWarning;
                System.Windows.MessageBoxImage messageBoxImage = eventArgs.IsFatal ? System.Windows.MessageBoxImage.Error : System.Windows.MessageBoxImage.Warning;

                NotifyLoadingCompleted();

                System.Windows.MessageBox.Show(eventArgs.Message, caption, System.Windows.MessageBoxButton.OK, messageBoxImage);

                if (eventArgs.IsFatal)
                {
                    Environment.Exit(0);
                }
            }
            catch (Exception ex)
            {
                Logger?.LogError(ex);
            }
        }

        private IMailAccount GetDefaultMailAccount()
        {
            // Only the first user account is used. With no accounts the method returns null, and
            // windows are then opened without an account.
            var account = application.UserAccounts.FirstOrDefault();
            if (account != null)
            {
                return application.GetMailAccount(account);
            }

            return null;
        }

        /// <summary>
        /// The named auto-reset events let another process signal this one; each Set releases a
        /// single wait. WaitAny blocks the long-running task and returns the lowest signaled index.
        /// An activate signal brings the active window forward. A close signal activates it, then
        /// closes compose windows and the main window. All window work is posted to the dispatcher.
        /// </summary>
        private void StartListeningForRpcEvents()
        {
            activateEvent = new EventWaitHandle(false, EventResetMode.AutoReset, "OfficeSuite.Mail.Activate");
            closeEvent = new EventWaitHandle(false, EventResetMode.AutoReset, "OfficeSuite.Mail.Close");
            activateLoopTask = Task.Factory.StartNew(() =>
            {
                while (activateLoopCondition)
                {
                    // WaitAny returns 0 for activateEvent and 1 for closeEvent.
                    var activateOrClose = WaitHandle.WaitAny(new WaitHandle[] { activateEvent, closeEvent });
                    // The flag check keeps the wake-up that OnExit sends from activating a window
                    // while the app exits.
                    if (activateOrClose == 0 && activateLoopCondition)
                    {
                        Dispatcher.InvokeAsync(() =>
                        {
                            windowManager.ActivateActiveWindow(
                                GetDefaultMailAccount(),
                                new string[] { });
                        });
                    }
                    else if (activateOrClose == 1)
                    {
                        Dispatcher.InvokeAsync(() =>
                        {
                            windowManager.ActivateActiveWindow(
                                GetDefaultMailAccount(),
                                new string[] { });
                            windowManager.CloseComposeWindows();
                            windowManager.CloseMainWindow();
                        });
                    }
                }
            }, TaskCreationOptions.LongRunning);
        }

        private Task activateLoopTask;
        /// <summary>
        /// Cleared only by OnExit, which also signals activateEvent so the blocked wait returns and
        /// the loop ends.
        /// </summary>
        private bool activateLoopCondition = true;
        private EventWaitHandle activateEvent, closeEvent;
        private IMailApplication application;
        private CommandServiceServer commandServiceServer;
        private string[] applicationArgs;
        /// <summary>
        /// Released in OnExit only when it is non-null and the listener loop was started.
        /// </summary>
        private Mutex instanceMutex;

        private IWindowsManager windowManager;
        private bool isInitialized;
        private GlobalExceptionHandler globalExceptionHandler;
        private IGlobalSettings globalSettings;
        private readonly IUIApplication uiApplication;
        private List<Task> preloadActions;
        private MiraLor.SingleSign.ISingleSign singleSign;
        private MiraLor.ViewModels.OfficeWindowViewModel officeWindowViewModel;
        private IOrganizerAnalytics analytics;
        /// <summary>
        /// -1 when the switch was absent from the command line.
        /// </summary>
        private int showAbandonedPurchaseIndex;
        private int showPlansFromCustomPromoIndex;
        /// <summary>
        /// Set after the first default-client check, so later calls to
        /// ShowDefaultMailClientDialogIfNecessary do nothing.
        /// </summary>
        private bool checkedForDefaultClient;
        private MiraLor.Authentication.BrivoViaReauthenticationService brivoViaReauthenticationService;

        /// <summary>
        /// Teardown order: base exit, stopping the listener loop, closing the event handles,
        /// disposing the view model, releasing the mutex, unloading Cef and disposing the
        /// reauthentication service. An exception in these steps is logged, and the final log and
        /// container disposal still run.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            try
            {
                if (isInitialized)
                    base.OnExit(e); //OnExit part of EldaNix should be invoked before Invoking clear on OSMDispatcher

                Logger.LogInfo("OnExit invoked");

                if (activateLoopTask != null)
                {
                    // The flag is cleared before Set, so the woken loop sees false and leaves
                    // without posting anything.
                    activateLoopCondition = false;
                    activateEvent.Set();
                }

                if (activateEvent != null)
                    activateEvent.Close();
                if (closeEvent != null)
                    closeEvent.Close();
                officeWindowViewModel?.Dispose();

                if (activateLoopTask != null && instanceMutex != null)
                {
                    instanceMutex.ReleaseMutex();
                }

                CefLoader.Unload();
                brivoViaReauthenticationService?.Dispose();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }

            Logger.LogInfo("OnExit completed");

            // The container is disposed only after the last log line, because Logger resolves
            // through it.
            registrationContainer.Dispose();
            registrationContainer = null;
        }

        /// <summary>
        /// Registers the main, browser-process and renderer-process log files with error reporting.
        /// A failure is written only as a debug log and does not stop startup.
        /// </summary>
        private void RegisterErrorReportingFiles()
        {
            try
            {
                var globalSettings = serviceProvider.GetService<IGlobalSettings>();
                MiraLor.Utils.ErrorReporting.RegisterFile(globalSettings.MainLogFilePath, "MainLogFile", 7);
                MiraLor.Utils.ErrorReporting.RegisterFile(globalSettings.BrowserProcessLogFilePath, "BrowserProcessLog", 7);
                MiraLor.Utils.ErrorReporting.RegisterFile(globalSettings.RendererProcessLogFilePath, "RendererProcessLog", 7);
            }
            catch (Exception ex)
            {
                Log.WriteDebug(nameof(RegisterErrorReportingFiles), $"Failed registering file for error: {ex}");
            }
        }

        private void BrivoVia_UserInfoChanged(object sender, UserInfoArgs userChangedInfo)
        {
            // Keeps the error-reporting email in step with the signed-in BrivoVia user.
            MiraLor.Utils.ErrorReporting.UpdateUserEmail(userChangedInfo.NewUser.Email);
        }

        /// <summary>
        /// A one-shot handler that unsubscribes itself before acting. Yes sets
        /// SetAsDefaultMailClient on the event args. The checkbox turns off the startup check.
        /// Example: No with the box checked leaves the default unchanged and stores false; Yes with
        /// the box unchecked requests the default and keeps the check on.
        /// </summary>
        private void OnPromptForDefaultMailClient(object sender, EventArgs args)
        {
            if (sender is IMapiRegistryManager mapiRegistryManager)
            {
                mapiRegistryManager.PromptForDefaultMailClient -= OnPromptForDefaultMailClient;
                if (args is DefaultMailClientCheckEventArgs defaultMailClientCheckEventArgs)
                {
                    var globalSettings = serviceProvider.GetService<IGlobalSettings>();

                    string message = OfficeStrings.OSM_Settings_StartupPromptDefaultMail_Text;
                    string checkBoxText = QuareFen.Localization.Resources.SharedStrings.GeneralDialog_DontAskAgain;

                    var dialog = new CheckBoxMessageBoxDialog2Window()
                    {
                        Title = globalSettings.ApplicationName,
                        Text = message,
                        CheckBoxText = checkBoxText,
                        MessageBoxImage = QuareFen.Wpf.Dialogs.MessageBoxImage.Question,
                        MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton.YesNo,
                        Owner = MainWindow
                    };

                    // Modal and owned by the main window, so the rest of the handler runs only
                    // after the dialog closes.
                    dialog.ShowDialog();

                    var dialogResult = (CheckboxMessageBoxDialogResult)dialog.GetResult();

                    if (dialogResult.MessageBoxResult == QuareFen.Wpf.Dialogs.MessageBoxResult.Yes)
                    {
                        defaultMailClientCheckEventArgs.SetAsDefaultMailClient = true;
                    }

                    bool performCheckOnStartup = !dialogResult.CheckboxChecked;
                    serviceProvider.GetService<OfficeSuite.Settings.IApplicationSettingsRepository>().Write(generalSettings =>
                    {
                        generalSettings.PerformIsDefaultMailClientCheckOnStartup = performCheckOnStartup;
                    });
                }
            }
        }

        /// <summary>
        /// Limits the default-client check to once per process, however often it is called.
        /// </summary>
        private void ShowDefaultMailClientDialogIfNecessary()
        {
            if (!checkedForDefaultClient)
            {
                EnsureIsDefaultMailClient();
                checkedForDefaultClient = true;
            }
        }

        /// <summary>
        /// The check runs only while the stored setting allows it. The handler is attached before
        /// EnsureIsDefaultMailClient, so a prompt raised during that call is handled. Errors are
        /// logged.
        /// </summary>
        private void EnsureIsDefaultMailClient()
        {
            try
            {
                var generalSettings = serviceProvider.GetService<OfficeSuite.Settings.IApplicationSettingsRepository>().Read<IGeneralSettings>();
                if (generalSettings.PerformIsDefaultMailClientCheckOnStartup)
                {
                    IMapiRegistryManager mapiRegistryManager = serviceProvider.GetService<IMapiRegistryManager>();
                    mapiRegistryManager.PromptForDefaultMailClient += OnPromptForDefaultMailClient;
                    mapiRegistryManager.EnsureIsDefaultMailClient();
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// Disposes the RPC server first. When the mail application exists, it deactivates the
        /// workers, awaits the application's shutdown, then the UI application's shutdown, which
        /// PerformanceMonitor times. Errors are logged, and base.Shutdown always runs in the
        /// finally. Because this is async void, callers continue once the first await yields.
        /// </summary>
        public override async void Shutdown()
        {
            Logger?.LogInfo($"{nameof(App)}.xaml.cs {nameof(Shutdown)} invoked");

            asyncShutdownCheck = true;
            try
            {
                commandServiceServer?.Dispose();

                if (application != null)
                {
                    serviceProvider.GetService<OfficeSuite.Organizer.Core.ServiceInterfaces.Workers.IWorkersManager>().Deactivate();
                    await application.ShutdownAsync();

                    using (var performanceMonitor = new OfficeSuite.Framework.PerformanceMonitor(Logger, $"{nameof(UIApplication)}.{nameof(uiApplication.ShutdownAsync)}"))
                    {
                        await uiApplication.ShutdownAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                base.Shutdown();
            }
        }

        /// <summary>
        /// Ignores every argument and returns a NullCommand.
        /// </summary>
        protected override MiraLor.CommandLine.Commands.IStartupCommand CreateStartupCommand(
            Dictionary<string, string> arguments,
            MiraLor.MSWindow window,
            ILogger logger,
            IBrivoViaService brivoViaService,
            MiraLor.Cloud.ITelreZoIntegration telreZoIntegration,
            Func<MiraLor.Utils.Analytics.IGA4Analytics> analyticsFactory)
        {
            return new MiraLor.CommandLine.Commands.NullCommand();
        }
    }
}
