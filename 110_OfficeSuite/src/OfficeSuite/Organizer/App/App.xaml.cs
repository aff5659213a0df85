/*
 * Starts and stops the desktop mail and organizer application. The constructor builds the
 * dependency container, configures the Cef browser, the global exception handler and the IPC host.
 * StartupAsync then handles command-line switches and keeps a single running instance through a
 * named mutex and two named events. It picks the UI language, starts the BrivoVia and store
 * services and shows the splash screen, then runs the mail application and opens the start window.
 * Background tasks started during startup are collected in preloadActions and awaited once the
 * main window is shown. Shutdown and OnExit take the same services down in a fixed order.
 */
using CefSharp;
using Microsoft.Toolkit.Uwp.Notifications;
using QuareFen;
using QuareFen.Configuration;
using QuareFen.Logging;
using QuareFen.Wpf.Controls.Callouts;
using QuareFen.Wpf.Dialogs;
using MiraLor;
using MiraLor.AutoUpdate.Launcher;
using MiraLor.CommandLine.Commands;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.MultiplePlans;
using MiraLor.Controls.Dialogs.TipOfTheDay;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.EventArguments;
using MiraLor.LockedFeatures;
using MiraLor.Localization;
using MiraLor.BrivoVia;
using MiraLor.BrivoVia.Features;
using MiraLor.BrivoVia.Identifiers;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.PostLoadActions;
using MiraLor.ResourceManagement;
using MiraLor.SingleSign;
using MiraLor.Storage.Settings;
using MiraLor.TagManager;
using MiraLor.TagManager.Actions;
using MiraLor.TagManager.Providers.InApps;
using MiraLor.Utils;
using MiraLor.Utils.FirstStartUpDataProvider;
using MiraLor.Utils.UWP;
using MiraLor.ViewModels;
using MiraLor.WindowsStore;
using MiraLor.WindowsStore.PlayStore;
using OfficeSuite;
using OfficeSuite.Calendar.Storage;
using OfficeSuite.Cef;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Framework;
using OfficeSuite.Ipc;
using OfficeSuite.Localization;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.IntegrationHandlers;
using OfficeSuite.Mail.Core.IntegrationHandlers.Outlook;
using OfficeSuite.Mail.Wpf.Services;
using OfficeSuite.Mail.Wpf.Utils;
using OfficeSuite.Organizer.App.Commands;
using OfficeSuite.Organizer.App.Config;
using OfficeSuite.Organizer.App.Configuration;
using OfficeSuite.Organizer.App.Core;
using OfficeSuite.Organizer.App.Windows.Services;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Events;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using static MiraLor.RenriNia;
using static OfficeSuite.Localization.FourLetterLanguageProvider;
using IGlobalSettings = OfficeSuite.Organizer.Configuration.IGlobalSettings;
using ILogger = OfficeSuite.Framework.ILogger;

namespace OfficeSuite.Organizer.App
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : EldaNix
    {
        /// <summary>
        /// Runs once, before the first App instance exists, so the SQLite settings and the
        /// access-key class handler are in place before any database or window is created.
        /// </summary>
        static App()
        {
            // Fix for growing wal file size
            Environment.SetEnvironmentVariable("No_SQLiteFunctions", "true");
            System.Data.SQLite.SQLiteConfig.ThrowOnDisposed = false;

            PresentationTraceSources.DataBindingSource.Switch.Level = SourceLevels.Off; // used also for output pannels
            // A class handler on UIElement sees access-key presses for every element in the
            // process, so OnAccessKeyPressed can filter them before the targets do.
            EventManager.RegisterClassHandler(typeof(UIElement), AccessKeyManager.AccessKeyPressedEvent, new AccessKeyPressedEventHandler(OnAccessKeyPressed));
        }

        #region Fields
        /// <summary>
        /// Keeps the background loop in MultiInstancesProtection running. OnExit clears it and then
        /// signals activateEvent, so the blocked WaitAny returns and the loop sees the false value.
        /// </summary>
        private bool activateLoopCondition = true;
        private readonly OfficeSuite.DependencyInjection.IServiceProvider serviceProvider;
        private bool asyncShutdownCheck;
        /// <summary>
        /// Set from the --disableAlarms switch; read only in WindowManager_MainWindowShown, where
        /// it keeps the alarms window disabled.
        /// </summary>
        private bool disableAlarms;
        /// <summary>
        /// Created and started only when this process owns the instance mutex. OnExit uses its
        /// presence to decide whether to release the mutex and dispose the container.
        /// </summary>
        private Task activateLoopTask;
        private EventWaitHandle activateEvent;
        private EventWaitHandle closeEvent;
        private IMailApplication application;
        /// <summary>
        /// Startup arguments, passed to the start window, to the main window after the account
        /// wizard, and to a running instance when this one is a duplicate.
        /// </summary>
        private string[] applicationArgs;
        private Mutex instanceMutex;
        private IWindowsManager windowManager;
        /// <summary>
        /// Stays false when StartupAsync returns early for a duplicate instance, so OnExit skips
        /// base.OnExit for a process that never finished initialising.
        /// </summary>
        private bool isInitialized;
        private OfficeSuite.Ipc.ServiceManager ipcServiceHost;
        private GlobalExceptionHandler globalExceptionHandler;
        private IGlobalSettings globalSettings;
        private readonly IUIApplication uiApplication;
        /// <summary>
        /// Tasks started but not awaited during startup: BrivoVia init and, under UWP, store and
        /// tag-manager sync. WindowManager_MainWindowShown awaits them all and then clears the
        /// list.
        /// </summary>
        private List<Task> preloadActions;
        private ISingleSign singleSign;
        private OfficeWindowViewModel officeWindowViewModel;
        /// <summary>
        /// Makes sure the default-mail-client check runs at most once per process.
        /// </summary>
        private bool checkedForDefaultClient;
        #endregion Fields

        #region Constructor
        /// <summary>
        /// Order matters here: DependencyConfig.Setup must run first because every later line
        /// resolves its services from serviceProvider. Cef is only configured here; StartupAsync
        /// forces its initialisation on the main thread later.
        /// </summary>
        public App()
            :base(PathConstants.MailSettingDataFile, PathConstants.MailSettingFile,
                  "OfficeSuite Mail", null)
        {
            SetApplicationID(ApplicationID.OfficeSuiteMail);
            preloadActions = new List<Task>();

            this.serviceProvider = DependencyConfig.Setup();
            this.globalSettings = serviceProvider.GetService<IGlobalSettings>();
            var appConfigSettings = serviceProvider.GetService<IAppConfigSettings>();
            this.uiApplication = serviceProvider.GetService<IUIApplication>();

            // Registers Cef settings such as the cache path, the remote debugging port and the
            // browser log file. CefLoader.EnsureInitialized in StartupAsync and CefLoader.Unload
            // in OnExit close the same lifecycle.
            OfficeSuite.Cef.CefLoader.Setup(new CefAppSettings
            {
                CachePath = PathConstants.CefCachePath,
                RemoteDebuggingPort = appConfigSettings.CefRemoteDebuggingPort,
                LogFile = this.globalSettings.BrowserProcessLogFilePath,
                LogSeverity = appConfigSettings.CefLogSeverity,
                UncaughtExceptionStackSize = 999,
            });

            this.globalExceptionHandler =
                new GlobalExceptionHandler(this, this.Logger,
                    this.serviceProvider.GetService<ILocalization>());

            // The IPC host exists from construction, but no service is published until
            // StartupAsync starts the MAPI service on it. OnExit shuts it down.
            this.ipcServiceHost = new OfficeSuite.Ipc.ServiceManager(this.globalSettings.OrganizerServiceHostBaseAddress);
            // Points Telerik control localization at the adapter from the container, so Telerik
            // strings use the app's resources.
            Telerik.Windows.Controls.LocalizationManager.Manager =
                this.serviceProvider.GetService<TelerikResourceLocalizationAdapter>();
        }

        #endregion Constructor

        #region Public Properties
        /// <summary>
        /// Resolved from the common service locator on every read instead of being cached in a
        /// field.
        /// </summary>
        public override ILockedFeatures LockedFeatures
        {
            get
            {
                return
                    CommonServiceLocator.ServiceLocator.Current.GetInstance<ILockedFeatures>();
            }
        }

        public override ITipsOfTheDay TipsOfTheDay
        {
            get
            {
                return
                    CommonServiceLocator.ServiceLocator.Current.GetInstance<ITipsOfTheDay>();
            }
        }
        #endregion Public Properties

        /// <summary>
        /// Falls back to a NullLogger while the common service locator has no provider, so logging
        /// calls from the constructor or exception paths don't depend on that setup.
        /// </summary>
        private ILogger Logger
        {
            get
            {
                if (CommonServiceLocator.ServiceLocator.IsLocationProviderSet)
                    return this.serviceProvider.GetService<ILogger>();

                return new NullLogger();
            }
        }

        /// <summary>
        /// Swallows access-key presses made without Alt that have no scope and target nothing or a
        /// Telerik Label. Example: pressing S alone while a Label has the mnemonic _Save clears the
        /// target and marks the event handled; Alt+S passes through unchanged.
        /// </summary>
        private static void OnAccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            if (!e.Handled && e.Scope == null && (e.Target == null || e.Target is Telerik.Windows.Controls.Label))
            {
                if ((Keyboard.Modifiers & (ModifierKeys.Alt)) != ModifierKeys.Alt)
                {
                    e.Target = null;
                    e.Handled = true;
                }
            }
        }

        #region Private Methods

        /// <summary>
        /// One-shot handler for the first main-window display. It waits for the preload tasks,
        /// sends client data, runs single sign-on and the post-load actions for the current
        /// language code, then does migration, the default-client prompt, popups and finally the
        /// alarms.
        /// </summary>
        private async void WindowManager_MainWindowShown(object sender, WindowEventArgs e)
        {
            // Unsubscribes first so a later MainWindowShown event doesn't repeat the whole
            // post-load sequence.
            this.windowManager.MainWindowShown -= WindowManager_MainWindowShown;

            // Services started in StartupAsync, BrivoVia among them, must finish before single
            // sign-on and the post-load actions run. The list is cleared once they are done.
            await Task.WhenAll(this.preloadActions);
            this.preloadActions.Clear();

            await this.serviceProvider.GetService<IClientInstalledDataSender>().RequestSend();

            // singleSign is set in StartupAsync before any window is shown, so it is assigned by
            // the time this runs.
            await this.singleSign.Manage();

            await this.serviceProvider.GetService<IPostLoadActionsDirectorFactory>().Create(OfficeSuite.Localization.FourLetterLanguageProvider.Instance.Code)
                .Supervise();

            // ApplicationIdle priority lets pending UI work finish before account migration and
            // the calendar popup start.
            await this.Dispatcher.InvokeAsync(MigrateAccountsAndShowCalendarPopup,
                System.Windows.Threading.DispatcherPriority.ApplicationIdle);

            // The default-mail-client dialog is skipped in automation test mode so a modal prompt
            // can't block test runs.
            if (!AppConfiguration.AutomationTestModeEnabled)
            {
                ShowDefaultMailClientDialogIfNecessary();
            }

            await this.serviceProvider.GetService<IInfoCalloutService>().EnablePopups();

            // Waits 5000 ms after the popups are enabled before the alarms window is considered.
            await Task.Delay(5000);

            IAlarmsWindowService alarmsWindowService =
                this.serviceProvider.GetService<IAlarmsWindowService>();

            if (!this.disableAlarms)
            {
                alarmsWindowService.EnableAlarmsWindow = true;

                // The alarms window opens only when alarms are pending; with a count of zero,
                // alarms are enabled but nothing is shown.
                if (alarmsWindowService.AlarmsCount > 0)
                {
                    alarmsWindowService.ShowWindow(false);
                }
            }
        }

        /// <summary>
        /// Runs when the window manager creates the main window. It builds a MailWindowViewModel
        /// through CreateViewModel, makes the new window the application's MainWindow and starts
        /// the auto-updater. The window must be an MSWindow: for any other type the as-cast yields
        /// null and setting ViewModel throws.
        /// </summary>
        private void StartWindowManager_MainWindowCreatedEventArgs(object sender, WindowEventArgs e)
        {
            OfficeWindowViewModelParams viewModelParams = new OfficeWindowViewModelParams(
                this.GetMessenger(),
               this.serviceProvider.GetService<MiraLor.Banderols.UI.BanderolsViewModel>(),
                this.Dispatcher );

            this.officeWindowViewModel = CreateViewModel(viewModelParams);

            MainWindow = e.Window;
            ((MainWindow as MSWindow)!).ViewModel = this.officeWindowViewModel;

            this.serviceProvider.GetService<IAutoUpdaterLauncher>().Launch();
        }

        /// <summary>
        /// Only a wizard that created an account leads to the main window, opened with the first
        /// user account. Any other way of closing ends the application, since the shutdown mode
        /// never ends it on its own.
        /// </summary>
        private void StartWindowManager_AccountWizardWindowClosed(object sender,
            AccountWizardWindowClosedEventArgs e)
        {
            if (e.WizardCompletionsType == AccountWizardCompletionType.Created)
                this.windowManager.ShowMainWindow(this.GetDefaultMailAccount(), this.applicationArgs);
            else
                this.Shutdown();
        }

        /// <summary>
        /// With OnExplicitShutdown, closing the last window does not end the process; only explicit
        /// Shutdown calls do, which is why the wizard, splash and login paths call Shutdown
        /// themselves.
        /// </summary>
        protected override void SetShutdownMode()
        {
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
        }

        protected override MSWindow CreateWindow()
        {
            throw new NotImplementedException();
        }

        protected override OfficeWindowViewModel CreateViewModel(IWindowViewModelParams windowViewModelParams)
        {
            return new OfficeSuite.Mail.Wpf.ViewModels.MailWindowViewModel(windowViewModelParams);
        }

        /// <summary>
        /// StartupAsync assigns the returned creator to Factory once the instance check has passed.
        /// </summary>
        protected override MSFactoryCreater CreateMSFactoryCreater()
        {
            return new MailFactoryCreator();
        }

        protected override IStartupCommand CreateStartupCommand(StartupEventArgs e, MSWindow window)
        {
            // Returns a NullCommand, so no command-line startup command runs through the base
            // class. Arguments go to the window manager instead.
            return new MiraLor.CommandLine.Commands.NullCommand();
        }


        /// <summary>
        /// WPF calls this synchronously. Control returns to WPF at the first await that doesn't
        /// complete at once, and the rest of startup continues on the dispatcher.
        /// </summary>
        protected async override void OnStartup(StartupEventArgs e)
        {
            await StartupAsync(e);
        }

        /// <summary>
        /// The steps depend on each other in order. Switches are read first, the instance check can
        /// end startup, the language is fixed before the UI runs, services start before the splash,
        /// and window-manager events are subscribed before the mail application runs and the start
        /// window opens. Any exception in the main block is logged, shuts the app down and is
        /// rethrown.
        /// </summary>
        private async Task StartupAsync(StartupEventArgs e)
        {
            // Used only for the premium login; it is cancelled and disposed in the finally block
            // whichever way startup ends.
            CancellationTokenSource loginCancelled = new CancellationTokenSource();

            //This condition is for testing purposes only.
            int emailArgIndex = Array.IndexOf(e.Args, "--premiumEmail");
            int passwordArgIndex = Array.IndexOf(e.Args, "--premiumPassword");
            // Both switches must be present and each must be followed by a value. Example: with
            // args --premiumEmail a@b --premiumPassword x, the indices are 0 and 2, the length 4
            // exceeds 1 and 3, and login runs. If either switch is the last argument, nothing
            // happens. --clearPremiumLoginData is only honoured when the pair isn't both present.
            if (emailArgIndex != -1 && passwordArgIndex != -1)
            {
                if (e.Args.Length > (emailArgIndex + 1) && e.Args.Length > (passwordArgIndex + 1))
                {
                    string email = e.Args[emailArgIndex + 1];
                    string password = e.Args[passwordArgIndex + 1];
                    await this.serviceProvider.GetService<IPremiumLoginService>().Login(email, password, loginCancelled.Token);
                }
            }
            else
            {
                //Clear Premium login info
                int clearPremiumLoginDataArgIndex = Array.IndexOf(e.Args, "--clearPremiumLoginData");
                if (clearPremiumLoginDataArgIndex != -1)
                {
                    await this.serviceProvider.GetService<IPremiumLoginService>().ClearLoginData();
                }
            }

            int disableAlarmsArg = Array.IndexOf(e.Args, "--disableAlarms");
            this.disableAlarms = disableAlarmsArg != -1;

            // Turns off menu popup animation across the app through an application-level resource.
            Resources.Add(SystemParameters.MenuPopupAnimationKey, PopupAnimation.None);

            this.isInitialized = false;
            this.SetShutdownMode();
            this.applicationArgs = e.Args;

            // Returns true for a duplicate instance, which has already forwarded its arguments and
            // called Shutdown, so startup stops here.
            if (this.MultiInstancesProtection())
            {
                return;
            }

            if (AppConfiguration.AutomationTestModeEnabled)
            {
                AutomationManager.AutomationMode = AutomationMode.Full;
            }
            ControlsManager.Initialize(new MailCommands(), "");
            this.isInitialized = true;
            this.Factory = this.CreateMSFactoryCreater();

            this.SetSecurityProtocolType();

            CultureSelector cultureSelector = new CultureSelector(this.serviceProvider.GetService<IUILanguageStore>(), new UILanguageDefinitions(),
                this.serviceProvider.GetService<QuareFen.Core.Contracts.Interfaces.IAppResourcesProvider>(), this.serviceProvider.GetService<QuareFen.Core.Contracts.Interfaces.ILogger>(), this.serviceProvider.GetService<QuareFen.Telemetry.ITelemetry>());
            // The provider is resolved from the container, so the code assigned below is the one
            // later read by the font, BrivoVia and post-load steps.
            FourLetterLanguageProvider languageProvider = this.serviceProvider.GetService<FourLetterLanguageProvider>()!;
            // The language is chosen before the UI application runs. The font, the BrivoVia
            // language and the post-load actions depend on this code.
            languageProvider.Code = cultureSelector.Select();

            this.uiApplication.Run();
            this.InitializeLanguageDependentUIFont(languageProvider.Code);

            // Version logging is best effort; any failure reading the assembly name or version is
            // swallowed so it can't stop startup.
            try
            {
                AssemblyName name = Assembly.GetAssembly(this.GetType())!.GetName();
                string version = name.Version!.ToString();
                string productName = name.Name;
                Log.WriteRelease("RenriNia", "Started {0} Version: {1}", productName, version);
            }
            catch (Exception) { }
            //Initialize the server connection handling
            string language = new BrivoViaLanguageProvider().GetLanguageOrDefault(languageProvider.Code);

            // Subscribed before InitAsync starts, so a user change during initialisation still
            // updates the error-reporting email.
            BrivoVia.Instance.UserInfoChanged += this.BrivoVia_UserInfoChanged;
            IProductFeatures productFeatures = CommonServiceLocator.ServiceLocator.Current.GetInstance<IProductFeatures>();

            // Not awaited here: the task goes into preloadActions and is awaited when the main
            // window is first shown.
            Task initBrivoViaTask = BrivoVia.Instance.InitAsync(language, productFeatures.Features);
            this.preloadActions.Add(initBrivoViaTask);

            //Reporting
            string userEmail = BrivoVia.Instance.CurrentUser.Email;
            if (!string.IsNullOrEmpty(userEmail))
            {
                MiraLor.Utils.ErrorReporting.UpdateUserEmail(userEmail);
            }

            var uwpIdentifier = this.serviceProvider.GetService<IUwpIdentifier>();
            // Under UWP, store connection and tag-manager sync start in the background, and the
            // analytics source is the store campaign id (empty if that lookup fails). Otherwise it
            // is the referrer read from the registry, which starts as null.
            if (uwpIdentifier.IsRunningAsUwp())
            {
                Task initWindowsStoreConnectTask =
                    this.serviceProvider.GetService<WindowsStoreConnect>().Init();
                this.preloadActions.Add(initWindowsStoreConnectTask);
                Task uwpSynchronizeTagManagerActionsTask =
                    CommonServiceLocator.ServiceLocator.Current.GetInstance<UwpTagManagerSynchronizerBase>()
                        .ExcecuteAsync(CancellationToken.None);
                this.preloadActions.Add(uwpSynchronizeTagManagerActionsTask);

                string campaignId = await this.GetCampaignId();
                this.InitAnalytics(campaignId);
            }
            else
            {
                string referrer = null;
                new QuarefenRegistries().TryReadReferrer(ref referrer);
                this.InitAnalytics(referrer);
            }

            // Created here and used in WindowManager_MainWindowShown, which can only run after the
            // start window is shown below.
            this.singleSign = this.CreateSingleSign(CommonServiceLocator.ServiceLocator.Current);

            // The splash is later removed either by StartWindowShown through KillSplashScreen or
            // by CloseSplashScreen on a storage error.
            this.ShowSplashScreen();

            this._upgradeButtonVM = new UpgradeButtonViewModel(
                this.serviceProvider.GetService<ITrialAvailability>(),
                this.serviceProvider.GetService<IUpgrader>(),
                this.serviceProvider.GetService<IMultiplePlansConfigProvider>(),
                this.serviceProvider.GetService<IInAppsProvider>());

            try
            {
                IGlobalSettings globalSettings =
                    this.serviceProvider.GetService<IGlobalSettings>();

                new QuarefenRegistries().TryWriteStartupDate(DateTime.UtcNow);
                this.RegisterErrorReportingFiles();

                this.windowManager = this.serviceProvider.GetService<IWindowsManager>();

                // These handlers are attached before any window can be shown, so none of the
                // wizard, start-window or main-window events is missed.
                this.windowManager.AccountWizardWindowClosed += this.StartWindowManager_AccountWizardWindowClosed;
                this.windowManager.StartWindowShown += this.StartWindowManagerStartWindowShown;
                this.windowManager.MainWindowCreated += this.StartWindowManager_MainWindowCreatedEventArgs;
                this.windowManager.MainWindowShown += this.WindowManager_MainWindowShown;

                this.application = this.serviceProvider.GetService<IMailApplication>();
                // Registers the app's notification identity and COM activator for toast
                // notifications before the mail application starts.
                DesktopNotificationManagerCompat.RegisterAumidAndComServer<OrganizerNotificationActivator>("Quarefen.OfficeSuite.Mail");
                DesktopNotificationManagerCompat.RegisterActivator<OrganizerNotificationActivator>();

                // Force initialization of CefSharp (needs to be done in the main thread)
                CefLoader.EnsureInitialized();

                // Subscribed before RunAsync so database errors raised while the mail application
                // starts reach the message box handler.
                this.application.StorageManagerError += this.Application_StorageManagerError;
                await this.application.RunAsync();
                this.Logger.Log(LogType.Information, "MailApplication GoOnline started");
                // GoOnlineAsync is fire-and-forget, with failures reported to the logger. The
                // following log line only means the call was started, not that it finished.
                _ = this.application.GoOnlineAsync().Forget(this.Logger);
                this.Logger.Log(LogType.Information, "MailApplication GoOnline completed");

                // Publishes the MAPI service over IPC; a duplicate instance uses MapiServiceProxy
                // to send its arguments through it. A failure here is only logged and startup
                // continues.
                try
                {
                    OfficeSuite.Mail.Wpf.Services.IMapiService mapi = this.serviceProvider.GetService<OfficeSuite.Mail.Wpf.Services.IMapiService>();
                    this.ipcServiceHost.StartService(mapi, typeof(OfficeSuite.Mail.Wpf.Services.IMapiService), globalSettings.MapiServiceName);
                }
                catch (Exception ex)
                {
                    this.Logger.LogException(ex);
                }

                // Waits the splash's minimum display time first. If the splash was closed
                // automatically, the start window opens, after a mandatory login when IsEvdeRel
                // holds. If it was not, or the login fails, the app shuts down.
                if (this.splashScreen != null)
                {
                    this.splashScreen.WaitMinimumTimeToPass(1000);
                    if (this.splashScreen.IsClosedAutomatically)
                    {
                        if (this.IsEvdeRel())
                        {
                            if (!this.LogIn())
                            {
                                this.Shutdown();
                                return;
                            }
                        }

                        this.windowManager.ShowStartWindow(this.GetDefaultMailAccount(), this.applicationArgs);
                    }
                    else
                    {
                        this.Shutdown();
                    }
                }
                else
                {
                    this.windowManager.ShowStartWindow(this.GetDefaultMailAccount(), this.applicationArgs);
                }
            }
            catch (Exception ex)
            {
                this.Logger.LogException(ex);
                this.Shutdown();
                throw;
            }
            finally
            {
                loginCancelled.Cancel();
                loginCancelled.Dispose();
            }
        }

        /// <summary>
        /// Any failure from the store lookup is swallowed and the empty string is returned instead.
        /// </summary>
        private async Task<string> GetCampaignId()
        {
            string campaign = string.Empty;

            try
            {
                campaign = await CommonServiceLocator.ServiceLocator.Current.GetInstance<MicrosoftStore>().GetCampaignId();
            }
            catch
            {
                // ignored
            }

            return campaign;
        }

        private void StartWindowManagerStartWindowShown(object sender, EventArgs e)
        {
            this.KillSplashScreen();
        }

        /// <summary>
        /// Runs at ApplicationIdle priority after the main window is shown. Account migration is
        /// fire-and-forget with errors logged. The calendar popup is shown once and its setting
        /// cleared so later starts skip it.
        /// </summary>
        private void MigrateAccountsAndShowCalendarPopup()
        {
            var accountMigrationService = this.serviceProvider
                .GetService<IAccountMigrationService>();
            _ = accountMigrationService.TryMigrateMailAccounts()
                .Forget(this.Logger);

            var applicationSettingsService = serviceProvider.GetService<IApplicationSettingsService>();
            if (applicationSettingsService.GetValue<bool>(ApplicationSettingsDefinitions.ShouldShowCalendarPopup))
            {
                var welcomeToCalendarPopupWindowService = this.serviceProvider.GetService<IWelcomeToCalendarPopupWindowService>();
                _ = welcomeToCalendarPopupWindowService.ShowDialog();

                applicationSettingsService.SetValue<bool>(ApplicationSettingsDefinitions.ShouldShowCalendarPopup, false);
            }
        }

        /// <summary>
        /// The splash runs on its own dispatcher, so the flag is set on that thread. Setting
        /// IsClosedAutomatically makes StartupAsync treat this as a normal close rather than a
        /// reason to shut down.
        /// </summary>
        private void CloseSplashScreen()
        {
            this.splashDispatcher.Invoke(() => this.splashScreen.IsClosedAutomatically = true);
            this.KillSplashScreen();
        }

        /// <summary>
        /// Shows a localized error or warning for a storage failure, chosen by IsFatal. A fatal
        /// error ends the process with Environment.Exit(0) after the message box is closed. Any
        /// exception while reporting is only logged.
        /// </summary>
        private void Application_StorageManagerError(
            object sender,
            StorageManagerEventArgs eventArgs)
        {
            try
            {
                var localization = this.serviceProvider.GetService<ILocalization>();

                string caption = eventArgs.IsFatal
                    ? localization.Localize("OSM_DatabaseInitError")
                    : localization.Localize("OSM_DatabaseInitWarning");
                var messageBoxImage = eventArgs.IsFatal ? System.Windows.MessageBoxImage.Error : System.Windows.MessageBoxImage.Warning ;

                // the splash screen window is topmost and blocks the
                //  message box window, so it is closed first
                this.CloseSplashScreen();

                _ = System.Windows.MessageBox.Show(
                    localization.Localize(eventArgs.Message), caption,
                    System.Windows.MessageBoxButton.OK, messageBoxImage);

                // Environment.Exit ends the process directly, not through Shutdown, so the
                // shutdown sequence in Shutdown and OnExit is not run for a fatal storage error.
                if (eventArgs.IsFatal)
                    Environment.Exit(0);
            }
            catch (Exception e)
            {
                this.Logger?.LogException(e);
            }
        }
        #endregion Private Methods
        #region Private methods
        /// <summary>
        /// Uses the first user account only; with no accounts it returns null, and that null is
        /// what the window manager receives.
        /// </summary>
        private IMailAccount GetDefaultMailAccount()
        {
            Account? account = this.application.UserAccounts.FirstOrDefault();
            return account == null
                ? null
                : this.application.GetMailAccount(account);
        }

        /// <summary>
        /// The first process to create the named mutex gets initial ownership and isNewInstance
        /// true. Every process opens the same two named auto-reset events. A duplicate sends its
        /// arguments to the running instance over MAPI, ignoring any failure, then shuts down and
        /// returns true. The first instance starts a background loop and returns false.
        /// </summary>
        private bool MultiInstancesProtection()
        {
            bool isNewInstance;
            this.instanceMutex = new Mutex(true, "OfficeSuite.Mail", out isNewInstance);
            this.activateEvent = new EventWaitHandle(false, EventResetMode.AutoReset, "OfficeSuite.Mail.Activate");
            this.closeEvent = new EventWaitHandle(false, EventResetMode.AutoReset, "OfficeSuite.Mail.Close");

            if (!isNewInstance)
            {
                try
                {
                    using (MapiServiceProxy mapi = new MapiServiceProxy(this.globalSettings.MapiServiceAddress))
                    {
                        mapi.SendMapiRequest(new MapiRequest { Arguments = this.applicationArgs });
                    }
                }
                catch (Exception)
                {
                }

                this.Shutdown();
                return true;
            }

            // The task waits on both events for the life of the app. activateEvent (index 0) only
            // wakes the loop so it can re-check activateLoopCondition, while closeEvent (index 1)
            // activates, then closes, the windows on the UI dispatcher.
            this.activateLoopTask = new Task(() =>
            {
                while (this.activateLoopCondition)
                {
                    int handle = EventWaitHandle.WaitAny(
                        new EventWaitHandle[]
                        {
                            this.activateEvent,
                            this.closeEvent
                        });

                    // The index returned by WaitAny follows the array order, so 1 means
                    // closeEvent.
                    if (handle == 1)
                    {
                        _ = this.Dispatcher.InvokeAsync(
                            () =>
                            {
                                // These run on the dispatcher because window objects belong to the
                                // UI thread, not the background wait loop.
                                this.windowManager.ActivateActiveWindow(this.GetDefaultMailAccount(), new string[0]);
                                this.windowManager.CloseComposeWindows();
                                this.windowManager.CloseMainWindow();
                            });
                    }
                }
            });

            this.activateLoopTask.Start();
            return false;
        }

        protected override void ShowMainWindow()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Shows the mandatory login dialog only when a user object exists but isn't logged in. The
        /// result is the login state after the dialog, and false when there is no current user.
        /// </summary>
        protected override bool LogIn()
        {
            if ((BrivoVia.Instance.CurrentUser != null) && (BrivoVia.Instance.CurrentUser.IsLogged == false))
            {
                LoginDialog loginDialog = new LoginDialog("EvdeRelMandatoryLogin");

                loginDialog.Loaded += this.LoginDialogLoaded;
                loginDialog.ShowDialog();
            }
            return BrivoVia.Instance.CurrentUser?.IsLogged ?? false;
        }

        private void LoginDialogLoaded(object sender, RoutedEventArgs e)
        {
            var loginDialog = sender as LoginDialog;
            if (loginDialog != null)
            {
                // Detached on first load so the dialog is activated only once.
                loginDialog.Loaded -= this.LoginDialogLoaded;

                // Needed for Visible To Narrator to 
                // actually read the window text when focused
                loginDialog.Activate();
            }
        }

        /// <summary>
        /// Teardown order: base exit only if startup initialised, then the IPC host, then the wait
        /// loop (flag cleared, then activateEvent set to wake it) and the event handles, then the
        /// view model. The mutex and the container are released only in the process that owned the
        /// instance, and Cef is unloaded last. Errors are logged, and the final log line runs
        /// either way.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            try
            {
                if (this.isInitialized)
                {
                    base.OnExit(e);
                }

                this.Logger.Log(LogType.Information, "OnExit invoked");
                this.ipcServiceHost.Shutdown();

                // stop the activateLoopTask execution
                if (this.activateLoopTask != null)
                {
                    this.activateLoopCondition = false;
                    this.activateEvent.Set();
                }

                if (this.activateEvent != null)
                {
                    this.activateEvent.Close();
                }

                if (this.closeEvent != null)
                {
                    this.closeEvent.Close();
                }

                this.officeWindowViewModel?.Dispose();

                if (this.activateLoopTask != null)
                {
                    // Mutex.ReleaseMutex only succeeds on the thread that owns the mutex, here the
                    // thread that created it with initial ownership in MultiInstancesProtection.
                    if (this.instanceMutex != null)
                    {
                        this.instanceMutex.ReleaseMutex();
                    }

                    DependencyConfig.Dispose();
                }

                // Native memory allocated by Cef objects is not cleaned until CefUnload is called.
                // Not calling it could result in a memory leak.
                // This should be the last statement before exiting the application.
                CefLoader.Unload();
            }
            catch (Exception ex)
            {
                this.Logger.LogException(ex);
            }

            this.Logger.Log(LogType.Information, "OnExit completed");
        }

        /// <summary>
        /// Attaches the main, browser-process and renderer-process log files to error reports. A
        /// failure is only written to the debug log, so startup continues.
        /// </summary>
        private void RegisterErrorReportingFiles()
        {
            try
            {
                IGlobalSettings globalSettings = this.serviceProvider.GetService<IGlobalSettings>();
                ErrorReporting.RegisterFile(globalSettings.MainLogFilePath, "MainLogFile", 7);
                ErrorReporting.RegisterFile(globalSettings.BrowserProcessLogFilePath, "BrowserProcessLog", 7);
                ErrorReporting.RegisterFile(globalSettings.RendererProcessLogFilePath, "RendererProcessLog", 7);
            }
            catch (Exception ex)
            {
                Log.WriteDebug("RegisterErrorReportingFiles", "Failed registering file for error: {0}", ex);
            }
        }

        /// <summary>
        /// Keeps the error-reporting email in step with the BrivoVia user after login or logout.
        /// </summary>
        private void BrivoVia_UserInfoChanged(object sender, UserInfoArgs userChangedInfo)
        {
            ErrorReporting.UpdateUserEmail(userChangedInfo.NewUser.Email);
        }

        /// <summary>
        /// One-shot handler that asks whether to make the app the default mail client. Yes sets
        /// SetAsDefaultMailClient on the event args for the registry manager. A checked "don't ask
        /// again" box turns off the startup check in the saved settings. Example: answering No with
        /// the box checked leaves the flag false and saves PerformIsDefaultMailClientCheckOnStartup
        /// as false.
        /// </summary>
        private void OnPromptForDefaultMailClient(object sender, EventArgs args)
        {
            if (sender is IMapiRegistryManager mapiRegistryManager)
            {
                mapiRegistryManager.PromptForDefaultMailClient -= this.OnPromptForDefaultMailClient;
                if (args is DefaultMailClientCheckEventArgs defaultMailClientCheckEventArgs)
                {
                    var globalSettings = this.serviceProvider.GetService<IGlobalSettings>();
                    var message = this.Resources.LStr("OSM_Settings_StartupPromptDefaultMail_Text");
                    var checkboxText = this.Resources.LStr("GeneralDialog_DontAskAgain");
                    var dialog = new CheckBoxMessageBoxDialogWindow
                    {
                        Title = globalSettings.ApplicationName,
                        Text = message,
                        CheckBoxText = checkboxText,
                        MessageBoxImage = QuareFen.Wpf.Dialogs.MessageBoxImage.Question,
                        MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton.YesNo,
                        Owner = this.MainWindow,
                    };

                    dialog.ShowDialog();

                    var dialogResult = (CheckboxMessageBoxDialogResult)dialog.GetResult();

                    if (dialogResult.MessageBoxResult == QuareFen.Wpf.Dialogs.MessageBoxResult.Yes)
                    {
                        defaultMailClientCheckEventArgs.SetAsDefaultMailClient = true;
                    }

                    var performCheckOnStartup = !dialogResult.CheckboxChecked;
                    // The settings write is fire-and-forget; a failure is logged and does not
                    // affect the answer already placed on the event args.
                    _ = this.serviceProvider.GetService<IJsonSettings<IOrganizerSettings>>()
                        .OpenAsync(settings =>
                        {
                            settings.GeneralSettings.PerformIsDefaultMailClientCheckOnStartup =
                                performCheckOnStartup;
                        }).Forget(this.Logger);
                }
            }
        }

        /// <summary>
        /// Called after the main window is shown; the flag keeps the check to one run per process.
        /// </summary>
        private void ShowDefaultMailClientDialogIfNecessary()
        {
            if (!this.checkedForDefaultClient)
            {
                this.EnsureIsDefaultMailClient();
                this.checkedForDefaultClient = true;
            }
        }

        /// <summary>
        /// Subscribes to the prompt event only when the startup check is enabled in settings. Any
        /// failure reading settings or the registry is logged and the prompt is skipped.
        /// </summary>
        private void EnsureIsDefaultMailClient()
        {
            try
            {
                if (this.serviceProvider.GetService<IJsonSettings<IOrganizerSettings>>()
                    .ReadOnly.GeneralSettings.PerformIsDefaultMailClientCheckOnStartup)
                {
                    // The check will occur on the MainWindow's ContentRendered event with DispatcherPriority.Background
                    var registryManager = this.serviceProvider.GetService<IMapiRegistryManager>();
                    registryManager.PromptForDefaultMailClient += this.OnPromptForDefaultMailClient;
                    registryManager.EnsureIsDefaultMailClient();
                }
            }
            catch (Exception e)
            {
                this.Logger.LogException(e);
            }
        }

        #endregion Private methods

        #region Public Methods
        /// <summary>
        /// async void override: the caller gets control back before shutdown finishes, so
        /// StartupAsync's Shutdown-then-return paths continue while this runs. The mail application
        /// shuts down before the UI application, which is timed by a PerformanceMonitor.
        /// base.Shutdown sits in the finally block so WPF still exits when either async shutdown
        /// fails.
        /// </summary>
        public override async void Shutdown()
        {
            try
            {
                this.Logger?.Log("App.xaml.cs Shutdown invoked");
                this.asyncShutdownCheck = true;

                try
                {
                    // With no mail application yet, as when a duplicate instance or an early
                    // failure shuts down, both async shutdowns are skipped and only base.Shutdown
                    // runs.
                    if (this.application != null)
                    {
                        await this.application.ShutdownAsync();

                        using (PerformanceMonitor performanceMonitor =
                            new PerformanceMonitor(this.Logger, "UIApplication.ShutdownAsync"))
                        {
                            await this.uiApplication.ShutdownAsync();
                        }
                    }
                }
                catch (Exception e)
                {
                    this.Logger.LogException(e);
                }
                finally
                {
                    base.Shutdown();
                }
            }
            catch (Exception e)
            {
                this.Logger.LogException(e);
            }
        }
        #endregion
    }
}
