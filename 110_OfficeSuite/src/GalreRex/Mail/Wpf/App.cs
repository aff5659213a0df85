namespace GalreRex.Mail.Wpf
{
    using GalaSoft.MvvmLight.Threading;
    using Microsoft.Practices.ServiceLocation;
    using MiraLor;
    using MiraLor.AutoUpdate.Launcher;
    using MiraLor.CommandLine.Commands;
    using MiraLor.Controls.Dialogs;
    using MiraLor.Controls.Dialogs.Trial;
    using MiraLor.FirstStartup;
    using MiraLor.Localization;
    using MiraLor.BrivoVia;
    using MiraLor.Partners;
    using MiraLor.PostLoadActions;
    using MiraLor.ResourceManagement;
    using MiraLor.Utils;
    using GalreRex.DesktopNotifications;
    using GalreRex.Framework;
    using GalreRex.Mail.Common.Enums;
    using GalreRex.Mail.Core;
    using GalreRex.Mail.Core.EventArguments;
    using GalreRex.Mail.Wpf.Commands;
    using GalreRex.Mail.Wpf.Config;
    using GalreRex.Mail.Wpf.Core;
    using GalreRex.Mail.Wpf.Enums;
    using GalreRex.Mail.Wpf.Events;
    using GalreRex.Mail.Wpf.Services;
    using GalreRex.Mail.Wpf.Utils;
    using GalreRex.Mail.Wpf.ViewModels;
    using GalreRex.Mail.Wpf.Windows;
    using GalreRex.Organizer.Common;
    using GalreRex.Organizer.Configuration;
    using GalreRex.Organizer.Core.ServiceInterfaces;
    using GalreRex.Organizer.Storage.Entities;
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Log = MiraLor.Utils.Logger.Log;

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public class App : EldaNix
    {
        static App()
        {
            // Initialize the dispatcher helper.
            DispatcherHelper.Initialize();

            // Disable bindings trace messages.
            PresentationTraceSources.DataBindingSource.Switch.Level = SourceLevels.Off;

            EventManager.RegisterClassHandler(typeof(UIElement), AccessKeyManager.AccessKeyPressedEvent, new AccessKeyPressedEventHandler(OnAccessKeyPressed));
        }

        private bool activateLoopCondition = true;
        private ILogger Logger
        {
            get
            {
                if (ServiceLocator.IsLocationProviderSet)
                {
                    return ServiceLocator.Current.GetInstance<ILogger>();
                }

                return new NullLogger();
            }
        }
        private Task activateLoopTask;
        private bool asyncShutdownCheck;
        private GalreRex.Cef.CefApp cefApp = new GalreRex.Cef.CefApp(PathConstants.CefCachePath);
        private EventWaitHandle activateEvent, closeEvent;
        private IApplication application;
        private string[] applicationArgs;
        private Mutex instanceMutex;
        private IWindowsManager windowManager;
        private GalreRex.Mail.Ipc.ServiceManager ipcServiceHost = new GalreRex.Mail.Ipc.ServiceManager();
        private bool isInitialized = false;
        private const string mapiServiceAddress = "mapi";
        private bool _isBrivoviaInitialized;
        private bool _isMainWindowLoaded;
        private bool mainWindowShown = false;
        private bool startWindowShown;
        private bool checkedForDefaultClient;
        private bool _contentLoaded;

        public App()
        {
            DependencyConfig.Setup();
            this.globalExceptionHandler = new GalreRex.Mail.Wpf.Core.GlobalExceptionHandler(this, this.Logger);
        }
        private GalreRex.Mail.Wpf.Core.GlobalExceptionHandler globalExceptionHandler;
        static void OnAccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            if (!e.Handled && e.Scope == null)
            {
                if (e.Target == null || e.Target is Telerik.Windows.Controls.Label)
                {
                    if ((Keyboard.Modifiers & ModifierKeys.Alt) != ModifierKeys.Alt)
                    {
                        e.Target = null;
                        e.Handled = true;
                    }
                }
            }
        }

        private void WindowManager_MainWindowShown(object sender, WindowEventArgs e)
        {
            this.windowManager.MainWindowShown -= this.WindowManager_MainWindowShown;
            this.mainWindowShown = true;

            if (this.startWindowShown && !this.checkedForDefaultClient)
            {
                this.EnsureIsDefaultMailClient();
                this.checkedForDefaultClient = true;
            }
        }

        private void StartWindowManager_MainWindowCreatedEventArgs(object sender, WindowEventArgs e)
        {
            EldaNix.ApplyWindowStartState(e.Window as MSWindow);

            OfficeDocumentViewModel mainWndViewModel = this.CreateViewModel();

            this.MainWindow = e.Window;

            (this.MainWindow as MSWindow).ViewModel = mainWndViewModel;

            ServiceLocator.Current.GetInstance<IAutoUpdaterLauncher>().Launch();
        }

        private void StartWindowManagerStartWindowShown(object sender, EventArgs e)
        {
            this.KillSplashScreen();
            this.startWindowShown = true;

            if (this.mainWindowShown && !this.checkedForDefaultClient)
            {
                this.EnsureIsDefaultMailClient();
                this.checkedForDefaultClient = true;
            }
        }

        private void StartWindowManager_AccountWizardWindowClosed(object sender, AccountWizardWindowClosedEventArgs e)
        {
            if (e.WizardCompletionsType == AccountWizardCompletionType.AccountSuccessfullyCreated)
            {
                this.windowManager.ShowMainWindow(this.GetDefaultMailAccount(), this.applicationArgs);
            }
            else
            {
                this.Shutdown();
            }
        }

        protected override void SetShutdownMode()
        {
            this.ShutdownMode = ShutdownMode.OnExplicitShutdown;
        }

        public override async void Shutdown()
        {
            this.asyncShutdownCheck = true;

            try
            {
                if (this.application != null)
                    await this.application.ShutdownAsync();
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
        private void BrivoViaInitFinished(object sender, EventArgs e)
        {
            BrivoVia.Instance.InitFinished -= this.BrivoViaInitFinished;
            this._isBrivoviaInitialized = true;
            if (this.ShouldExecutePostLoadActions())
            {
                this.ExecutePostLoadActions();
            }
        }

        private bool ShouldExecutePostLoadActions()
        {
            return this._isBrivoviaInitialized && this._isMainWindowLoaded;
        }

        private void ExecutePostLoadActions()
        {
            CommonPremiumFeatures commonPremiumFeatures = new CommonPremiumFeatures(new PremiumFeaturesProvider());
            IAction action = new PartnerActivationAction();
            MSWindow window = Application.Current.MainWindow as MSWindow;

            var actionsDirector = new PostLoadActionsDirector(BrivoVia.Instance.ApplicationMode, PartnerSettings.PartnerName, this.Dispatcher, action, commonPremiumFeatures, window?.BanderolsViewModel, false);
            actionsDirector.Supervise();
        }

        protected override MSWindow CreateWindow()
        {
            throw new NotSupportedException();
        }

        protected override MiraLor.OfficeDocumentViewModel CreateViewModel()
        {
            return new MailOfficeDocumentViewModel();
        }

        protected override MSFactoryCreater CreateMSFactoryCreater()
        {
            return new MailFactoryCreator();
        }

        protected override IStartupCommand CreateStartupCommand(StartupEventArgs e, MSWindow window)
        {
            return new NullCommand();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            this.Resources.Add(SystemParameters.MenuPopupAnimationKey, PopupAnimation.None);
            BrivoVia.Instance.InitFinished += this.BrivoViaInitFinished;
            this.isInitialized = false;
            this.SetShutdownMode();
            this.applicationArgs = e.Args;
            if (this.MultiInstancesProtection())
            {
                return;
            }
            ControlsManager.Initialize(new MailCommands(), String.Empty);
            this.isInitialized = true;

            this.Factory = this.CreateMSFactoryCreater();

            this.SetSecurityProtocolType();

            var cultureSelector = new CultureSelector();
            string lang = cultureSelector.Select(App.Current.Resources.MergedDictionaries);

            try
            {
                AssemblyName name = Assembly.GetAssembly(this.GetType()).GetName();
                Log.WriteRelease("RenriNia", "Started {0} Version: {1}", name.Name, name.Version.ToString());
            }
            catch (Exception)
            {
            }

            string connectLanguage = new BrivoViaLanguageProvider().GetLanguageOrDefault(lang);

            BrivoVia.Instance.UserInfoChanged += this.BrivoVia_UserInfoChanged;
            ITrialManager trialManager = ServiceLocator.Current.GetInstance<ITrialManager>();
            trialManager.Initialize(ServiceLocator.Current.GetInstance<IPartnerProvider>());
            BrivoVia.Instance.InitAsync(connectLanguage, trialManager.TrialState);

            string email = BrivoVia.Instance.CurrentUser.Email;
            if (!string.IsNullOrEmpty(email))
            {
                ErrorReporting.UpdateUserEmail(email);
            }

            this.ShowSplashScreen();

            _upgradeButtonVM = new MiraLor.ViewModels.UpgradeButtonViewModel();

            try
            {
                IGlobalSettings globalSettings = ServiceLocator.Current.GetInstance<IGlobalSettings>();

                EldaNix.SetApplicationID(MiraLor.ApplicationID.OforMail);
                EldaNix.SetApplicationName(globalSettings.ApplicationName);
                this.RegisterErrorReportingFiles();

                this.windowManager = ServiceLocator.Current.GetInstance<IWindowsManager>();
                this.windowManager.AccountWizardWindowClosed += this.StartWindowManager_AccountWizardWindowClosed;
                this.windowManager.StartWindowShown += this.StartWindowManagerStartWindowShown;
                this.windowManager.MainWindowCreated += this.StartWindowManager_MainWindowCreatedEventArgs;
                this.windowManager.MainWindowShown += this.WindowManager_MainWindowShown;
                this.windowManager.MainWindowLoaded += this.WindowManager_MainWindowLoaded;

                this.application = ServiceLocator.Current.GetInstance<IApplication>();
                var notificationManager = ServiceLocator.Current.GetInstance<IDesktopNotificationManager>();
                notificationManager.Initialize(globalSettings.ApplicationId);
                var appSettings = ServiceLocator.Current.GetInstance<IGlobalSettings>();

                this.cefApp.Load();
                this.cefApp.Run();

                this.application.StorageManagerError += this.Application_StorageManagerError;
                this.application.Run();

                this.Logger.Log(LogType.Verbose, "MailApplication GoOnline started");
                this.application.GoOnlineAsync().Forget(this.Logger);
                this.Logger.Log(LogType.Verbose, "MailApplication GoOnline completed");

                try
                {
                    var mapiService = ServiceLocator.Current.GetInstance<IMapiService>();
                    this.ipcServiceHost.StartService(mapiService, typeof(IMapiService), mapiServiceAddress);
                }
                catch (Exception ex)
                {
                    this.Logger.LogException(ex);
                }

                if (this.splashScreen != null)
                {
                    this.splashScreen.WaitMinimumTimeToPass(1000);
                    if (this.splashScreen.IsClosedAutomatically)
                    {
                        if (base.IsEvdeRel())
                        {
                            if (!this.LogIn())
                            {
                                this.Shutdown();
                                return;
                            }
                        }
                        
                        this.windowManager.ShowStartWindow(this.GetDefaultMailAccount(), this.applicationArgs);
                        this.UpdateProfileImage();
                    }
                    else
                    {
                        this.Shutdown();
                    }
                }
                else
                {
                    this.windowManager.ShowStartWindow(this.GetDefaultMailAccount(), this.applicationArgs);
                    this.UpdateProfileImage();
                }
                
                
            }
            catch (Exception ex)
            {
                this.Logger.LogException(ex);
                this.Shutdown();
                throw;
            }

            var storeStartupRegistry = new StartupDateRegistryStore();
            storeStartupRegistry.TryWriteStartupDate(DateTime.UtcNow);

            InitAnalytics();
        }

        private void CloseSplashScreen()
        {
            this.splashDispatcher.Invoke(() => this.splashScreen.IsClosedAutomatically = true);
            this.KillSplashScreen();
        }

        void Application_StorageManagerError(object sender, StorageManagerEventArgs eventArgs)
        {
            try
            {
                ILocalization localization = ServiceLocator.Current.GetInstance<ILocalization>();
                var title = eventArgs.IsFatal ? localization.Localize("OSM_DatabaseInitError") : localization.Localize("OSM_DatabaseInitWarning");
                var image = eventArgs.IsFatal ? MessageBoxImage.Error : MessageBoxImage.Warning;

                this.CloseSplashScreen();

                var result = MessageBox.Show(localization.Localize(eventArgs.Message), title, MessageBoxButton.OK, image);

                if (eventArgs.IsFatal)
                {
                    System.Environment.Exit(0);
                }
            }
            catch (Exception ex)
            {
                this.Logger?.LogException(ex);
            }
        }

        private void UpdateProfileImage()
        {
            if (BrivoVia.Instance.CurrentUser.IsLogged)
            {
                BrivoVia.Instance.CurrentUser.UpdateProfileImage();
            }
        }

        private IMailAccount GetDefaultMailAccount()
        {
            Account account = this.application.Accounts.FirstOrDefault();

            if (account != null)
            {
                return this.application.GetMailAccount(account);
            }

            return null;
        }

        private bool MultiInstancesProtection()
        {
            bool instanceIsNew;
            this.instanceMutex = new Mutex(initiallyOwned: true, name: "GalreRex.Mail", createdNew: out instanceIsNew);
            this.activateEvent = new EventWaitHandle(false, EventResetMode.AutoReset, "GalreRex.Mail.Activate");
            this.closeEvent = new EventWaitHandle(false, EventResetMode.AutoReset, "GalreRex.Mail.Close");
            if (!instanceIsNew)
            {
                try
                {
                    using (var mapiProxy = new MapiServiceProxy(mapiServiceAddress))
                    {
                        mapiProxy.SendMapiRequest(new MapiRequest { Arguments = this.applicationArgs });
                    }
                }
                catch (Exception)
                {
                }
                this.Shutdown();
                return true;
            }

            this.activateLoopTask = new Task(() =>
            {
                while (this.activateLoopCondition)
                {
                    int idx = WaitHandle.WaitAny(new WaitHandle[] { this.activateEvent, this.closeEvent });
                    if (idx == 1)
                    {
                        this.Dispatcher.InvokeAsync(
                            () =>
                            {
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
            throw new NotSupportedException();
        }

        protected override bool LogIn()
        {
            if (BrivoVia.Instance.CurrentUser != null && !BrivoVia.Instance.CurrentUser.IsLogged)
            {
                var logindialog = new LoginDialog();
                logindialog.Loaded += this.LoginDialogLoaded;
                logindialog.ShowDialog();
            }
            return BrivoVia.Instance.CurrentUser?.IsLogged ?? false;
        }

        private void LoginDialogLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is LoginDialog loginDialog)
            {
                loginDialog.Loaded -= this.LoginDialogLoaded;
                loginDialog.Activate();
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (this.isInitialized)
            {
                base.OnExit(e);
            }
            ILogger logger = this.Logger;
            logger.Log(LogType.Verbose, "OnExit invoked");
            try
            {
                this.ipcServiceHost.Shutdown();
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
                if (this.activateLoopTask != null)
                {
                    if (this.instanceMutex != null)
                    {
                        this.instanceMutex.ReleaseMutex();
                    }
                    DependencyConfig.Dispose();
                }

                cefApp.Shutdown();
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
            }
            logger.Log(LogType.Verbose, "OnExit completed");
        }

        private void RegisterErrorReportingFiles()
        {
            try
            {
                IGlobalSettings globalSettings = ServiceLocator.Current.GetInstance<IGlobalSettings>();
                ErrorReporting.RegisterFile(globalSettings.MainLogFilePath, "MainLogFile", 7);
                ErrorReporting.RegisterFile(globalSettings.BrowserProcessLogFilePath, "BrowserProcessLog", 7);
                ErrorReporting.RegisterFile(globalSettings.RendererProcessLogFilePath, "RendererProcessLog", 7);
            }
            catch (Exception ex)
            {
                Log.WriteDebug("RegisterErrorReportingFiles", "Failed registering file for error: {0}", ex);
            }
        }

        private void BrivoVia_UserInfoChanged(UserInfo newUserInfo)
        {
            ErrorReporting.UpdateUserEmail(newUserInfo.Email);
        }
        private void WindowManager_MainWindowLoaded(object sender, WindowEventArgs e)
        {
            this.windowManager.MainWindowLoaded -= this.WindowManager_MainWindowLoaded;
            this._isMainWindowLoaded = true;
            if (this.ShouldExecutePostLoadActions())
            {
                this.ExecutePostLoadActions();
            }
        }

        private void OnPromptForDefaultMailClient(object sender, EventArgs args)
        {
            var vmd = sender as IMapiRegistryManager;
            if (vmd != null)
            {
                vmd.PromptForDefaultMailClient -= this.OnPromptForDefaultMailClient;
                var cea = args as DefaultMailClientCheckEventArgs;
                if (cea != null)
                {
                    IGlobalSettings globalSettings = ServiceLocator.Current.GetInstance<IGlobalSettings>();

                    string message = App.Current.Resources.LStr("OSM_Settings_StartupPromptDefaultMail_Text");
                    string miscellaneous = App.Current.Resources.LStr("GeneralDialog_DontAskAgain");
                    var dialog = new MessageBoxWithCheckOldWindow(message, miscellaneous, globalSettings.ApplicationName, null);
                    dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    dialog.LeftButtonText = App.Current.Resources.LStr("GeneralDialogNoUnderscore_Yes");
                    dialog.RightButtonText = App.Current.Resources.LStr("GeneralDialog_No");
                    dialog.RightButtonVisible = true;
                    dialog.MessageCheckBox.IsChecked = false;
                    dialog.ShowDialog();

                    MessageBoxWithCheckResult dialogResult = dialog.DialogWithCheckResult;
                    if (MessageBoxWithCheckResult.Yes == dialogResult || MessageBoxWithCheckResult.OK == dialogResult)
                    {
                        cea.SetAsDefaultMailClient = true;
                    }

                    bool dontAsk = !dialog.MessageCheckBox.IsChecked.HasValue || !dialog.MessageCheckBox.IsChecked.Value;
                    ServiceLocator.Current.GetInstance<IApplicationSettingsService>().SetValue(ApplicationSettingsDefinitions.PerformCheckForDefaultMailClientOnStartup, dontAsk);
                }
            }
        }

        private void EnsureIsDefaultMailClient()
        {
            try
            {
                if (ServiceLocator.Current.GetInstance<IApplicationSettingsService>().GetValue<bool>(ApplicationSettingsDefinitions.PerformCheckForDefaultMailClientOnStartup))
                {
                    var manager = ServiceLocator.Current.GetInstance<IMapiRegistryManager>();
                    manager.PromptForDefaultMailClient += this.OnPromptForDefaultMailClient;
                    manager.EnsureIsDefaultMailClient();
                }
            }
            catch (Exception ex)
            {
                this.Logger.LogException(ex);
            }
        }

        #region InitializeComponents
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Mail;component/app.xaml", System.UriKind.Relative);
            
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.STAThreadAttribute()]
        public static void Main()
        {
            App app = new App();
            app.InitializeComponent();
            app.Run();
        }
        #endregion
    }
}
