/*
 * Runs the startup and exit of a document program. OnStartup handles the steps before the window
 * shows in a fixed order: it records the launch, selects the UI language before anything reads it,
 * wires recovery files to cloud data, parses the command line, builds the main window and picks
 * the task that ends the startup wait for embedded tabs. An idle-priority dispatcher callback then
 * does the rest: it waits for the preload tasks, runs the startup command, shows the crash
 * banderol, runs single sign and post-load dialogs, and completes startupWorkCompleted. Subclasses
 * supply the recent files list and the start command.
 */
namespace MiraLor;

/// <summary>
/// The class implements both user-template interfaces through IsUserTemplateDocument, and OnStartup
/// passes the instance itself to the argument parser.
/// </summary>
public abstract class OfficeDocumentApplication : EldaNix, QuareFen.Windows.CommandLine.IUserTemplateDocumentManager, IUserTemplateDocumentManager
{
  /// <summary>
  /// This is null until OnStartup resolves it. The file menu handler and ExecuteStartupCommand read
  /// it after that point.
  /// </summary>
  protected IRecoveryFilesManager _recoveryFilesManager;

  /// <summary>
  /// Resolved in OnStartup and signalled with "File_Open" after the startup command runs, when an
  /// open-file argument was given.
  /// </summary>
  protected QuareFen.Diagnostics.IStartupSignal startupSignal;

  /// <summary>
  /// It is created in the constructor, so it exists before OnStartup wires it to the recovery
  /// manager and the cloud data manager.
  /// </summary>
  private MiraLor.FileSystemInteractions.RecoverySynchronizer _synchronizer;

  /// <summary>
  /// Stays null if CreateSingleSign throws, and the idle callback then skips Manage.
  /// </summary>
  private MiraLor.SingleSign.ISingleSign singleSign;

  private MiraLor.ExceptionHandlers.GlobalExceptionHandler globalExceptionHandler;

  /// <summary>
  /// The first read resolves the instance through analyticsLazy. Later reads return that same
  /// instance.
  /// </summary>
  private MiraLor.Utils.Analytics.IGA4Analytics analytics
  {
    get
    {
      return analyticsLazy.Value;
    }
  }

  /// <summary>
  /// Completed by the idle startup callback, in its body and again in its finally, or at once when
  /// the main window is not an MSWindow. TrySetResult makes the repeated completion a no-op.
  /// RunContinuationsAsynchronously keeps waiters' continuations off the dispatcher thread that
  /// completes it.
  /// </summary>
  private readonly System.Threading.Tasks.TaskCompletionSource startupWorkCompleted = new System.Threading.Tasks.TaskCompletionSource(
    System.Threading.Tasks.TaskCreationOptions.RunContinuationsAsynchronously
  );

  /// <summary>
  /// Completed only when time measurement logging is on and the opened document's local path equals
  /// the open-file argument.
  /// </summary>
  private readonly System.Threading.Tasks.TaskCompletionSource startupFileOpened = new System.Threading.Tasks.TaskCompletionSource(
    System.Threading.Tasks.TaskCreationOptions.RunContinuationsAsynchronously
  );

  /// <summary>
  /// The service locator is queried on the first Value read, not at construction, so the lookup
  /// waits until the service container is in use.
  /// </summary>
  private System.Lazy<MiraLor.Utils.Analytics.IGA4Analytics> analyticsLazy = new System.Lazy<
    MiraLor.Utils.Analytics.IGA4Analytics
  >(
    (
      () => global::CommonServiceLocator.ServiceLocator.Current.GetInstance<MiraLor.Utils.Analytics.IGA4Analytics>()
    )
  );

  /// <summary>
  /// Resolved in OnStartup and disposed in OnExit.
  /// </summary>
  private MiraLor.Authentication.BrivoViaReauthenticationService brivoViaReauthenticationService;

  /// <summary>
  /// When true and the program starts with no arguments and no recovery files, the file menu opens
  /// on the window's first template application.
  /// </summary>
  protected virtual bool OpenFileMenuOnNoDocumentStartup { get; } = true;

  /// <summary>
  /// The file menu item shown in that startup case.
  /// </summary>
  protected virtual string OnStartupFileMenuItem { get; } = "Home";

  /// <summary>
  /// Passed to ShowFileMenu with the item above in that same startup case.
  /// </summary>
  protected virtual bool DisableFileMenuBackCommandOnStartup { get; } = true;

  /// <summary>
  /// The protocol (a link scheme) whose links start this application with arguments; null for none.
  /// </summary>
  protected virtual string StartupProtocolName { get; } = null;

  /// <summary>
  /// The name under which the product keeps its registry entries.
  /// </summary>
  protected virtual string RegistryProductName => new MiraLor.Utils.Products.ProductIdentifier().Identify().RegistryName;

  /// <summary>
  /// Each entry is compared with Path.GetExtension, which keeps the leading dot, so entries need
  /// the form ".ext". An empty array means no file counts as a user template.
  /// </summary>
  protected virtual string[] TemplateExtensions { get; } = System.Array.Empty<string>();

  /// <summary>
  /// A null settings file leaves only the suite's shared settings.
  /// </summary>
  public OfficeDocumentApplication(string name) : this(null, name)
  {
  }

  /// <summary>
  /// settingsFile: the file of the program's own settings (beside the suite's shared ones).
  /// </summary>
  public OfficeDocumentApplication(string settingsFile, string name) : base(settingsFile, name)
  {
    this._synchronizer = new MiraLor.FileSystemInteractions.RecoverySynchronizer();
  }

  /// <summary>
  /// Null when the running application is not an OfficeDocumentApplication.
  /// </summary>
  public static OfficeDocumentApplication Current
  {
    get
    {
      return EldaNix.Current as OfficeDocumentApplication;
    }
  }

  /// <summary>
  /// Set in OnStartup before the idle callback publishes recovery list events through it.
  /// </summary>
  public Prism.Events.IEventAggregator Messenger
  {
    get;
    private set;
  }

  /// <summary>
  /// Null means the program has no collaboration delegate.
  /// </summary>
  public virtual MiraLor.ViewModels.Collaboration.IDocumentCollaborationDelegate? CreateDocumentCollaborationDelegate()
  {
    return null;
  }

  /// <summary>
  /// The match is exact and case-sensitive. With TemplateExtensions {".tmpl"}, "a.tmpl" gives true,
  /// "a.TMPL" gives false, and "a" gives an empty extension and false.
  /// </summary>
  public bool IsUserTemplateDocument(string fileName)
  {
    string[] templateExtensions = this.TemplateExtensions;
    if (templateExtensions == null || templateExtensions.Length == 0)
    {
      return false;
    }

    return System.Linq.Enumerable.Contains(templateExtensions, System.IO.Path.GetExtension(fileName));
  }

  protected override void OnStartup(System.Windows.StartupEventArgs e)
  {
    // The exception handler is created first, so it is in place for every later startup step.
    this.SetupGlobalExceptionHandler();
    OfficeSuite.Organizer.Common.AppStartupInfo.RecordCheckpoint("OfficeDocumentApplication OnStartup begin");
    MiraLor.Utils.QuarefenRegistries quarefenRegistries = new MiraLor.Utils.QuarefenRegistries();
    OfficeSuite.Organizer.Common.AppStartupInfo.RecordCheckpoint("QuarefenRegistries created");
    global::CommonServiceLocator.IServiceLocator serviceLocator = global::CommonServiceLocator.ServiceLocator.Current;

    this.startupSignal = serviceLocator.GetInstance<QuareFen.Diagnostics.IStartupSignal>();

    MiraLor.Utils.FirstStartUpDataProvider.IFirstStartupDateTimeSeed firstStartupSeed = serviceLocator.GetInstance<
      MiraLor.Utils.FirstStartUpDataProvider.IFirstStartupDateTimeSeed
    >();

    // The result of writing the first startup date becomes IsFirstAppLaunch. The activation record
    // and InitAnalytics both read it.
    this.IsFirstAppLaunch = quarefenRegistries.TryWriteStartupDate(firstStartupSeed.GetUtc());
    OfficeSuite.Organizer.Common.AppStartupInfo.RecordCheckpoint("WriteStartupDate end");

    this.RecordActivationNotificationLaunch(this.IsFirstAppLaunch);

    // The base startup runs only after the launch has been recorded.
    base.OnStartup(e);
    // The result is discarded: the registries are resolved only so the instance gets created.
    serviceLocator.GetInstance<QuareFen.Configuration.Installer.IInstallDataRegistries>();
    // Collects initialization tasks that the idle callback awaits together. BrivoVia init is added
    // here, and the store and trial tasks are added later.
    System.Collections.Generic.List<System.Threading.Tasks.Task> preloadActions = new System.Collections.Generic.List<System.Threading.Tasks.Task>();
    this._recoveryFilesManager = serviceLocator.GetInstance<IRecoveryFilesManager>();

    // Read now and passed later to the post-load actions director.
    bool isFirstModuleLaunch = this.GetIsFirstModuleLaunch();

    MiraLor.Cloud.DataStorage.ICloudDataManager cloudDataManager = serviceLocator.GetInstance<
      MiraLor.Cloud.DataStorage.ICloudDataManager
    >();

    // Done before the file menu handler or the startup command touch recovery files.
    this._synchronizer.Wire(this._recoveryFilesManager, cloudDataManager);

    OfficeSuite.Organizer.Common.AppStartupInfo.RecordCheckpoint("_synchronizer.Wire(_recoveryFilesManager, cloudDataManager)");

    this.Messenger = serviceLocator.GetInstance<Prism.Events.IEventAggregator>();

    MiraLor.Localization.IUILanguageStore uILanguageStore = serviceLocator.GetInstance<MiraLor.Localization.IUILanguageStore>();
    QuareFen.Core.Contracts.Interfaces.ILogger logger = serviceLocator.GetInstance<QuareFen.Core.Contracts.Interfaces.ILogger>();
    QuareFen.Telemetry.ITelemetry telemetry = serviceLocator.GetInstance<QuareFen.Telemetry.ITelemetry>();
    QuareFen.Core.Contracts.Interfaces.IAppResourcesProvider resourcesProvider = serviceLocator.GetInstance<
      QuareFen.Core.Contracts.Interfaces.IAppResourcesProvider
    >();
    // The programs' prompts, labels and file filters localize their ids over the program's string tables.
    OfficeSuite.Localization.LocalizersRegistry.ActiveLocalizer = id => resourcesProvider.GetString(id) ?? id;

    // CultureSelector decides the UI language from the stored choice and the language definitions.
    // It then sets the four-letter code that the lines below read.
    MiraLor.Localization.CultureSelector cultureSelector = new MiraLor.Localization.CultureSelector(
      uILanguageStore,
      new MiraLor.Localization.UILanguageDefinitions(),
      resourcesProvider,
      logger,
      telemetry
    );

    // The language is selected once. The tag manager, the BrivoVia language, the UI font and the
    // post-load actions all read this code, so it must be set before any of them.
    OfficeSuite.Localization.FourLetterLanguageProvider.Instance.Code = cultureSelector.Select();

    serviceLocator.GetInstance<MiraLor.TagManager.Providers.ITagManagerSetup>().UpdateLanguage(
      OfficeSuite.Localization.FourLetterLanguageProvider.Instance.Code
    );

    QuareFen.BrivoVia.BrivoViaLanguageProvider brivoViaLanguageProvider = new QuareFen.BrivoVia.BrivoViaLanguageProvider();
    // Maps the selected four-letter code to a BrivoVia language, or to that provider's default.
    string currentBrivoViaLanguageCode = brivoViaLanguageProvider.GetLanguageOrDefault(
      OfficeSuite.Localization.FourLetterLanguageProvider.Instance.Code
    );

    this.InitializeLanguageDependentUIFont(OfficeSuite.Localization.FourLetterLanguageProvider.Instance.Code);
    OfficeSuite.Organizer.Common.AppStartupInfo.RecordCheckpoint("InitializeLanguageDependentUIFont end");
    QuareFen.BrivoVia.BrivoViaService brivoViaService = serviceLocator.GetInstance<
      QuareFen.BrivoVia.BrivoViaService
    >();

    // Subscribed before InitAsync, so a user change during init still updates the error-reporting
    // email.
    brivoViaService.UserInfoChanged += this.BrivoVia_UserInfoChanged;

    this.brivoViaReauthenticationService = serviceLocator.GetInstance<MiraLor.Authentication.BrivoViaReauthenticationService>();

    // InitAsync is not awaited here. Startup goes on, and the task is awaited with the other
    // preload tasks.
    System.Threading.Tasks.Task brivoViaInit = brivoViaService.InitAsync(currentBrivoViaLanguageCode);
    preloadActions.Add(brivoViaInit);
    OfficeSuite.Organizer.Common.AppStartupInfo.RecordCheckpoint("BrivoVia.Instance.InitAsync task created");

    MiraLor.Controls.Dialogs.Trial.TrialAvailability.ITrialAvailability trialAvailability = serviceLocator.GetInstance<
      MiraLor.Controls.Dialogs.Trial.TrialAvailability.ITrialAvailability
    >();

    QuareFen.Windows.IDeploymentContext deploymentContext = serviceLocator.GetInstance<QuareFen.Windows.IDeploymentContext>();
    QuareFen.Platform.DeploymentType deploymentType = deploymentContext.DeploymentType;

    QuareFen.Windows.CommandLine.ArgumentsParser commandLineArgumentParser = this.CreateCommandLineArgumentParser(this, this.StartupProtocolName);
    // A null event or null Args is parsed as an empty argument list.
    System.Collections.Generic.Dictionary<string, string> parsedArgs = commandLineArgumentParser.Parse(e?.Args ?? System.Array.Empty<string>());
    bool isMsiRedirect = parsedArgs.ContainsKey("msi-app-redirect");
    // Set before the window is prepared; the DPI awareness is logged only for embedded tab
    // launches.
    QuareFen.Wpf.Windows.EmbeddedTabContent.IsEmbeddedTabLaunch = TabbedWindowContentRegistrar.IsEmbedRequested(parsedArgs);
    if (QuareFen.Wpf.Windows.EmbeddedTabContent.IsEmbeddedTabLaunch)
    {
      TabbedWindowContentRegistrar.LogUiThreadDpiAwareness();
    }

    this.InitAnalytics(this.IsFirstAppLaunch, isMsiRedirect);
    OfficeSuite.Organizer.Common.AppStartupInfo.RecordCheckpoint("InitAnalytics end");
    // Only the email known now is applied. Later changes arrive through BrivoVia_UserInfoChanged.
    string? userEmail = brivoViaService.User.Email;
    if (!string.IsNullOrEmpty(userEmail))
    {
      MiraLor.Utils.ErrorReporting.UpdateUserEmail(userEmail);
    }

    // Set before PrepareAndSetWindow; MSFactoryCreater.FactoryCreater reads this factory from the
    // current application.
    this.Factory = this.CreateMSFactoryCreater();
    OfficeSuite.Organizer.Common.AppStartupInfo.RecordCheckpoint("MSFactory created");

    MiraLor.Migrators.UsersDataMigrator usersDataMigrator = new MiraLor.Migrators.UsersDataMigrator();
    usersDataMigrator.Migrate();
    OfficeSuite.Organizer.Common.AppStartupInfo.RecordCheckpoint("UsersData migrated");

    this.SessionEnding += new System.Windows.SessionEndingCancelEventHandler(this.EldaNix_SessionEnding);
    OfficeSuite.Organizer.Common.AppStartupInfo.RecordCheckpoint("Cef setup end");

    // If creating single sign fails, the error is logged and startup goes on with singleSign null.
    try
    {
      this.singleSign = this.CreateSingleSign(global::CommonServiceLocator.ServiceLocator.Current);
      OfficeSuite.Organizer.Common.AppStartupInfo.RecordCheckpoint("SingleSign created");
    }
    catch (System.Exception ex)
    {
      QuareFen.Logging.Log.WriteRelease(
        $"{nameof(OfficeDocumentApplication)}",
        $"Failed to create SingleSign: {ex}"
      );
    }

    // The lookup task is started and not awaited.
    _ = MiraLor.Author.WindowsAccountNameCash.GetWindowsAccountName(System.Threading.CancellationToken.None);

    this._upgradeButtonVM = new MiraLor.ViewModels.UpgradeButtonViewModel(
      CommonServiceLocator.TrialAvailability,
      serviceLocator.GetInstance<MiraLor.BrivoVia.Upgrade.IUpgrader>(),
      serviceLocator.GetInstance<MiraLor.AppMode.IApplicationMode>()
    );

    // After this call, MainWindow and SideBarWindow are the same window.
    this.PrepareAndSetWindow(e);

    System.Threading.Tasks.Task startupVisualToken;
    MSWindow? mainWindowForStartupWait = this.MainWindow as MSWindow;
    // Three cases. With time measurement on and an open-file argument, the wait ends when that
    // file is open. With a window ready to show when painted, no token is passed. Otherwise the
    // wait ends when the startup work completes.
    if (AppConfiguration.LogTimeMeasurement && parsedArgs.ContainsKey("open-file"))
    {
      startupVisualToken = this.startupFileOpened.Task;
    }
    else if (mainWindowForStartupWait != null && mainWindowForStartupWait.IsReadyToShowWhenPainted)
    {
      startupVisualToken = null;
    }
    else
    {
      startupVisualToken = this.startupWorkCompleted.Task;
    }

    // A Failed registration shuts the program down before login or showing the window.
    EmbeddedTabStartup embeddedTabStartup = TabbedWindowContentRegistrar.RegisterIfRequested(this.MainWindow, parsedArgs, startupVisualToken);
    if (embeddedTabStartup == EmbeddedTabStartup.Failed)
    {
      this.Shutdown();
      return;
    }

    OfficeSuite.Organizer.Common.AppStartupInfo.RecordCheckpoint("PrepareAndSetWindow end");

    // LogIn runs only when IsEvdeRel is true. A failed login shuts the program down.
    if (this.IsEvdeRel() && !this.LogIn(brivoViaService))
    {
      this.Shutdown();
      return;
    }

    System.Windows.Window mainWindowForStartup = this.MainWindow;
    MSWindow? window = mainWindowForStartup as MSWindow;

    if (window != null)
    {
      if (this.OpenFileMenuOnNoDocumentStartup)
      {
        // Declared null first so the lambda can refer to itself and unsubscribe, which makes it
        // run only on the first TemplateApplied.
        System.EventHandler openFileMenu = null;
        openFileMenu = (s, args) =>
        {
          window.TemplateApplied -= openFileMenu;

          bool hasFilesForRecovery = false;
          // If the recovery list fails to load, the failure handler runs and hasFilesForRecovery
          // stays false, so the file menu can still open.
          try
          {
            hasFilesForRecovery = this._recoveryFilesManager.HasFilesForRecovery();
          }
          catch (MiraLor.Exceptions.OpenFilesManagerException recoveryException)
          {
            MiraLor.CommandLine.Commands.RecoveryFilesManagerLoadingFailedHandler recoveryFilesManagerLoadingFailedHandler =
              new MiraLor.CommandLine.Commands.RecoveryFilesManagerLoadingFailedHandler(this._recoveryFilesManager);

            recoveryFilesManagerLoadingFailedHandler.Handle(recoveryException);
          }

          // Example: with no arguments, or only {"msi-app-redirect"}, the menu opens. With
          // {"open-file": path}, it does not open.
          if (parsedArgs.Count == 0 || this.IsMsiRedirectWithoutArgs(parsedArgs))
          {
            if (!hasFilesForRecovery)
            {
              ((MSWindow)this.MainWindow).ShowFileMenu(true, this.OnStartupFileMenuItem, this.DisableFileMenuBackCommandOnStartup);
              OfficeSuite.Organizer.Common.AppStartupInfo.RecordCheckpoint("window.ShowFileMenu end");
            }
          }
        };

        // Subscribed before ShowMainWindow, so the first template application is not missed.
        window.TemplateApplied += openFileMenu;
      }

      this.ShowMainWindow();
      OfficeSuite.Organizer.Common.AppStartupInfo.RecordCheckpoint("ShowMainWindow end");
      this.KillSplashScreen();

      OfficeSuite.Organizer.Common.AppStartupInfo.RecordCheckpoint("KillSplashScreen");
      serviceLocator.GetInstance<QuareFen.Diagnostics.IPerformanceLogger>().LogStartupCheckpointsAsync().Forget(logger);
      // ApplicationIdle priority defers this block until the window is shown and the dispatcher is
      // idle.
      this.Dispatcher.InvokeAsync(new System.Action(async () =>
      {
        try
        {
          this.LogAssemblyInfo();
          this.RunManagementService();
          // StartupSetup finishes before the store and trial init tasks are created.
          await this.StartupSetup();

          if (QuareFen.Windows.DeploymentTypeExtensions.IsMicrosoftStore(deploymentType))
          {
            System.Threading.Tasks.Task windowsStoreInit = serviceLocator.GetInstance<MiraLor.WindowsStore.WindowsStoreConnect>().Init();
            preloadActions.Add(windowsStoreInit);
          }

          System.Threading.Tasks.Task trialAvailabilityInit = trialAvailability.Init();
          preloadActions.Add(trialAvailabilityInit);
          this.IncreaseProductLaunchesCounter();
          // This waits for BrivoVia, Store and trial initialization. If one task faults, the rest
          // of this block is skipped.
          await System.Threading.Tasks.Task.WhenAll(preloadActions);

          MiraLor.Cloud.ITelreZoIntegration telreZoIntegration = serviceLocator.GetInstance<MiraLor.Cloud.ITelreZoIntegration>();
          // The startup command runs only after all preload tasks have completed.
          await this.ExecuteStartupCommand(parsedArgs, brivoViaService, telreZoIntegration,
            serviceLocator.GetInstance<System.Func<MiraLor.Utils.Analytics.IGA4Analytics>>());

          if (parsedArgs.ContainsKey("open-file"))
          {
            this.startupSignal.TrySignal("File_Open");

            // The paths are made full before an ordinal comparison that ignores case, so
            // "C:\a\b.doc" matches "c:\A\b.DOC".
            if (AppConfiguration.LogTimeMeasurement
                && window.ViewModel.Document is { IsEmpty: false, CurrentFile: not null, CurrentFile.FileKey: MiraLor.FileSystemInteractions.XmlSerialization.LocalFileKey openedFileKey }
                && System.String.Equals(System.IO.Path.GetFullPath(openedFileKey.FilePath), System.IO.Path.GetFullPath(parsedArgs["open-file"]), System.StringComparison.OrdinalIgnoreCase))
            {
              this.startupFileOpened.TrySetResult();
            }
          }

          window.ViewModel.StartupFinished = true;
          // Completed here as soon as the document is usable. The remaining steps below do not
          // hold up the startup wait.
          this.startupWorkCompleted.TrySetResult();

          OfficeDocumentApplication.ShowCrashReloadBanderolIfRelaunchedAfterCrash(parsedArgs, window.ViewModel, serviceLocator.GetInstance<MiraLor.FileDialogs.ISaveFilePicker>());
          // Null when CreateSingleSign threw.
          if (this.singleSign != null)
          {
            await this.singleSign.Manage();
          }

          this.brivoViaReauthenticationService.StartAndPromptReauthenticationIfNeeded();

          // The skip-postload-dialogs argument suppresses the post-load dialogs entirely.
          if (!parsedArgs.ContainsKey("skip-postload-dialogs"))
          {
            MiraLor.PostLoadActions.IPostLoadActionsDirectorFactory postLoadActionsDirectorFactory = serviceLocator.GetInstance<
              MiraLor.PostLoadActions.IPostLoadActionsDirectorFactory
            >();

            MiraLor.PostLoadActions.IPostLoadActionDirector postLoadActionsDirector = postLoadActionsDirectorFactory.Create(
              OfficeSuite.Localization.FourLetterLanguageProvider.Instance.Code,
              isFirstModuleLaunch
            );

            await postLoadActionsDirector.Supervise();
          }

          // The recovery list load is requested once now and again each time the main window is
          // activated.
          this.Messenger.GetEvent<MiraLor.EventArguments.RecoveryListLoadRequestEvent>().Publish();
          this.MainWindow.Activated += (object o, System.EventArgs s) =>
          {
            this.Messenger.GetEvent<MiraLor.EventArguments.RecoveryListLoadRequestEvent>().Publish();
          };
        }
        finally
        {
          // This releases waiters on the startup token even when a step above throws.
          this.startupWorkCompleted.TrySetResult();
        }
      }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
    }
    else
    {
      // Without an MSWindow there is no startup work, so waiters are released before the shutdown.
      this.startupWorkCompleted.TrySetResult();
      this.Shutdown();
    }
  }

  private static void ShowCrashReloadBanderolIfRelaunchedAfterCrash(
    System.Collections.Generic.Dictionary<string, string> parsedArgs,
    MiraLor.ViewModels.OfficeWindowViewModel windowViewModel,
    MiraLor.FileDialogs.ISaveFilePicker saveFilePicker)
  {
    // The banderol is shown only for a crashed-guest-pid argument that parses as an integer with
    // the invariant culture. For example, "1234" shows it and "abc" returns at once.
    if (!parsedArgs.TryGetValue("crashed-guest-pid", out string? crashedGuestPidArgument)
        || !int.TryParse(crashedGuestPidArgument, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out int crashedGuestProcessId))
    {
      return;
    }

    QuareFen.Logging.Log.WriteRelease(
      nameof(OfficeDocumentApplication),
      $"Relaunched after the crash of process {crashedGuestProcessId}; showing the crash-reload banderol.");

    MiraLor.Banderols.UI.IBanderolsViewModel banderolsViewModel = windowViewModel.BanderolsViewModel;
    banderolsViewModel.AddBanderol(
      new MiraLor.Banderols.UI.CrashReloadBanderol.CrashReloadBanderolViewModel(crashedGuestProcessId, banderolsViewModel, saveFilePicker),
      true);
  }

  private void SetupGlobalExceptionHandler()
  {
    // The handler gets the application, telemetry, a new logger and the automation test flag.
    this.globalExceptionHandler = new MiraLor.ExceptionHandlers.GlobalExceptionHandler(this, QuareFen.Telemetry.MsTelemetry.Instance, new
      MiraLor.Logging.Logger(), AppConfiguration.AutomationTestModeEnabled);
  }

  /// <summary>
  /// The same window becomes both MainWindow and the sidebar window. Its view model gets its document here, which
  /// the start command and the file commands then open, create and save.
  /// </summary>
  protected virtual void PrepareAndSetWindow(System.Windows.StartupEventArgs e)
  {
    MSWindow startupWindow = this.PrepareMainWindow(e);
    // The document is created before the window becomes MainWindow, so the file menu and the
    // startup command find it.
    startupWindow.ViewModel.Document = startupWindow.ViewModel.CreateDocumentViewModel();
    this.MainWindow = startupWindow;
    EldaNix.SideBarWindow = startupWindow;
  }

  private void BrivoVia_UserInfoChanged(object sender, MiraLor.EventArguments.UserInfoArgs userChangedInfo)
  {
    MiraLor.Utils.ErrorReporting.UpdateUserEmail(userChangedInfo.NewUser.Email);
  }

  /// <summary>
  /// Builds the start command through the six-argument CreateStartupCommand, and by default through
  /// the two-argument one.
  /// </summary>
  private async System.Threading.Tasks.Task ExecuteStartupCommand(
    System.Collections.Generic.Dictionary<string, string> arguments,
    QuareFen.BrivoVia.IBrivoViaService brivoViaService,
    MiraLor.Cloud.ITelreZoIntegration telreZoIntegration,
    System.Func<MiraLor.Utils.Analytics.IGA4Analytics> analyticsFactory)
  {
    MiraLor.CommandLine.Commands.IStartupCommand startupCommand = this.CreateStartupCommand(
      arguments,
      (MSWindow)this.MainWindow,
      new MiraLor.Logging.Logger(),
      brivoViaService,
      telreZoIntegration,
      analyticsFactory
    );

    // Clears opened, unmodified files from the recovery list before the command opens or creates a
    // document.
    this._recoveryFilesManager.ClearOpenedUnModifiedFiles();
    await startupCommand.Execute();
  }

  /// <summary>
  /// The file menu's settings page of the program; a program adds its own preferences.
  /// </summary>
  public virtual MiraLor.Controls.FileMenuWindow.Settings.ViewModels.FileMenuSettingsViewModel GetFileMenuSettings(
    bool enableUpdateOptions,
    bool enableReceiveNotificationsOption)
  {
    // The two flags are passed unchanged to the settings view model.
    return new MiraLor.Controls.FileMenuWindow.Settings.ViewModels.FileMenuSettingsViewModel(enableUpdateOptions, enableReceiveNotificationsOption);
  }

  /// <summary>
  /// Each document program makes its own recent files list (its filter); the container hands that one out.
  /// </summary>
  protected abstract override QuareFen.Presentation.RecentFiles.RecentFilesViewModel CreateRecentFilesViewModel();

  /// <summary>
  /// The document programs' start commands need only the arguments and the main window.
  /// </summary>
  protected abstract MiraLor.CommandLine.Commands.IStartupCommand CreateStartupCommand(
    System.Collections.Generic.Dictionary<string, string> arguments,
    MSWindow window);

  /// <summary>
  /// The logger, service and analytics arguments are dropped. Only the arguments and the window
  /// reach the subclass's two-argument CreateStartupCommand.
  /// </summary>
  protected override MiraLor.CommandLine.Commands.IStartupCommand CreateStartupCommand(
    System.Collections.Generic.Dictionary<string, string> arguments,
    MSWindow window,
    QuareFen.Core.Contracts.Interfaces.ILogger logger,
    QuareFen.BrivoVia.IBrivoViaService brivoViaService,
    MiraLor.Cloud.ITelreZoIntegration telreZoIntegration,
    System.Func<MiraLor.Utils.Analytics.IGA4Analytics> analyticsFactory)
  {
    return this.CreateStartupCommand(arguments, window);
  }

  /// <summary>
  /// The startup arguments' parser: links of the start protocol are read as arguments, and a
  /// user template named as the file to open is opened as a template.
  /// </summary>
  protected virtual MiraLor.CommandLine.CommandLineArgumentsParser CreateCommandLineArgumentParser(
    IUserTemplateDocumentManager userTemplateDocumentManager,
    string startupProtocolName)
  {
    // With a null protocol name the parser does not read protocol links.
    return startupProtocolName == null
      ? new MiraLor.CommandLine.CommandLineArgumentsParser(userTemplateDocumentManager)
      : new MiraLor.CommandLine.CommandLineArgumentsParser(userTemplateDocumentManager, startupProtocolName);
  }

  private bool IsMsiRedirectWithoutArgs(System.Collections.Generic.Dictionary<string, string> parsedArgs)
  {
    // True only when msi-app-redirect is the sole argument, which startup treats the same as no
    // arguments.
    return parsedArgs.Count == 1 && parsedArgs.ContainsKey("msi-app-redirect");
  }

  protected override void OnExit(System.Windows.ExitEventArgs e)
  {
    // The base exit runs first. The null check covers a startup that ended before the service was
    // resolved.
    base.OnExit(e);
    this.brivoViaReauthenticationService?.Dispose();
  }
}
