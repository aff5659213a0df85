/*
 * Starts the synchronizer so that only one copy runs at a time, guarded by a named cross-process
 * mutex. A later launch finds the running copy, lets it take the foreground, signals it through a
 * named event to open or activate the sync folder, and then shuts down. The first copy sets up the
 * Unity container, log file, notifications, theme, localization, Cef, UI language, analytics and
 * database migrations in order. It then queues async work on the dispatcher that connects the
 * account, tracks the session, initializes the store under UWP and starts the main view model.
 * OnExit releases the same resources and ends the analytics session.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Toolkit.Uwp.Notifications;
using QuareFen.Core;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Storage.SQLite.Migrations;
using MiraLor;
using MiraLor.AutoUpdate;
using MiraLor.Localization;
using MiraLor.BrivoVia;
using MiraLor.BrivoVia.Features;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.Utils.SharedSettings;
using MiraLor.Utils.UWP;
using MiraLor.Utils.UWP;
using MiraLor.WindowsStore;
using MiraLor.TagManager.Providers;
using OfficeSuite.Cef;
using OfficeSuite.Localization;
using OfficeSuite.TagManager.Synchronizer;
using SynchronizerApp.AutomationTesting;
using SynchronizerApp.Configurations;
using SynchronizerApp.DialogServices;
using SynchronizerApp.DIConfig;
using SynchronizerApp.Services;
using SynchronizerApp.TagManager;
using SynchronizerApp.ViewModels;
using SynchronizerApp.Windows;
using Unity;
using Unity.Resolution;
using Application = System.Windows.Application;
using ILogger = QuareFen.Core.Contracts.Interfaces.ILogger;
using FourLetterLanguageProvider = OfficeSuite.Localization.FourLetterLanguageProvider;

namespace SynchronizerApp;

public partial class App : RenriNia
{
    /// <summary>
    /// Passed to the base class and also used to find the other running copy by process name.
    /// </summary>
    private const string SynchronizerProcessName = "TelreZo";
    /// <summary>
    /// Matched case-insensitively after leading dashes and slashes are stripped, so "-silent",
    /// "/SILENT" and "--silent" all count.
    /// </summary>
    private const string SilentArgument = "silent";
    private const string AnalyticsModuleName = "Synchronizer";
    private readonly IUnityContainer container;
    /// <summary>
    /// Held for the whole run; CreatedNew decides which startup branch runs, and OnExit disposes
    /// it.
    /// </summary>
    private readonly CrossProcessSynchronizationMutex instanceMutex;
    /// <summary>
    /// Null until the queued startup work resolves it, so OnExit reaches it only through a null
    /// check.
    /// </summary>
    private MainWindowViewModel viewModel;

    public App() : base(PathConstants.SynchronizerSettingFile, SynchronizerProcessName, AppConfiguration.TelemetryHost)
    {
        // Every copy must use this exact name to share the mutex; changing it lets two copies run
        // side by side.
        instanceMutex = new CrossProcessSynchronizationMutex("4D8040B2-08BA-434E-A9EC-E6B1FC0CD76A");

        container = new UnityContainer();
    }

    protected override void OnStartup(StartupEventArgs e)
    {
        AppData appData = new AppData();
        // Errors are swallowed inside RegisterLogFile, so this step cannot stop startup.
        RegisterLogFile(appData.SynchronizerLogFileName);

        RegisterForWin10Notifications();

        bool isUwp = new UwpIdentifier().IsRunningAsUwp();

        var isUwpOfficeSuite = false;
        if (isUwp)
        {
            isUwpOfficeSuite = new UwpOfficeSuiteOneOffIdentifier().Detect();
        }

        // The push channel is read from the edition's tag manager provider, which the container makes: Setup asks
        // for it once that provider can be made.
        MessagingType messagingType = default;
        // The lambda writes the captured local, so the value logged later is whatever the callback
        // set, or the enum default if it never ran.
        DependencyConfig.Setup(container, isUwp, isUwpOfficeSuite, () => messagingType = GetMessagingType(isUwp));
        // The program's identity to the analytics and to the web and upgrade links is its analytics module.
        container.RegisterInstance(new EldaNixIdentity(AnalyticsModuleName));

        if (!instanceMutex.CreatedNew)
        {
            var currentDriveProcess = Process.GetCurrentProcess();
            var existingProcess = Process.GetProcessesByName(SynchronizerProcessName)
                .FirstOrDefault(proc => proc.Id != currentDriveProcess.Id);
            if (existingProcess is not null)
            {
                // Only a process other than this one is chosen, by comparing ids; if none is
                // found, the grant is skipped and the signal is still sent.
                AllowSetForegroundWindow(existingProcess.Id);
            }

            // An auto-reset event stays signalled until one waiter takes it, so disposing this
            // handle at once does not cancel the signal while another handle keeps the named event
            // alive.
            using (
                var openOrActivateSyncFolderEvent = new EventWaitHandle(false, EventResetMode.AutoReset,
                    "OfficeSuite.Synchronizer.ActivateOrOpenSyncFolder"))
            {
                openOrActivateSyncFolderEvent.Set();
            }

            // Runs before base.OnStartup, so none of the setup below happens, and viewModel is
            // still null when OnExit runs.
            Shutdown();
        }
        else
        {
            // Only the copy that owns the mutex reaches the base startup.
            base.OnStartup(e);
            // The tray icon keeps the program running when the widget closes; Exit (MainWindowViewModel) ends it.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;

            SetupVisualStudio2013PaletteUIOverrides();
            // The localizer reads its texts from the English and current-language LString dictionaries.
            Resources.MergedDictionaries.Add(new LocalizationDictionaries().GetMerged());
            // The lookup uses "as", so an id missing from Resources, or one that is not an
            // LString, yields null.
            SetupLocalization();

            InitCef();

            ILogger logger = container.Resolve<ILogger>();
            // The code chosen by the culture selector, possibly null, is stored on the provider
            // and read again when the account connects.
            var overriddenLanguageCode = SetupUILanguage(appData.SharedSettingsDataFile);
            FourLetterLanguageProvider.Instance.Code = overriddenLanguageCode;
            logger.LogInfo($"Drive Messaging = {messagingType}");
            // Must come before the session tracking in the queued work, which sends through this
            // analytics setup.
            MSAnalytics.Init(container.Resolve<IAnalyticsGeneralConfig>(), container.Resolve<MiraLor.TagManager.Providers.ABTests.IABTestGroup>(), container.Resolve<DimensionChannel>(), AnalyticsModuleName, null, null);
            // Runs synchronously before any queued work, so the view model never sees an
            // unmigrated database; a failure rethrows out of OnStartup.
            SetupDBMigrations(logger);

            // BeginInvoke queues this work until after OnStartup returns. As an Action the lambda
            // is async void, so the rethrown exception is raised on the dispatcher.
            Dispatcher.BeginInvoke(new Action(async () =>
            {
                try
                {
                    var brivoViaLanguageProvider = new QuareFen.BrivoVia.BrivoViaLanguageProvider();
                    // Uses the language code stored after SetupUILanguage to pick the language the
                    // connection starts with.
                    string actualLanguageCode = brivoViaLanguageProvider.GetLanguageOrDefault(FourLetterLanguageProvider.Instance.Code);
                    var quareFenConnect = container.Resolve<BrivoVia>();
                    var officeSuiteFeatures = new OfficeSuiteRelevantFeatures();
                    await quareFenConnect.InitAsync(actualLanguageCode, officeSuiteFeatures.Features);

                    var analytics = new MiraLor.Utils.Analytics.Analytics();
                    // Must follow InitAsync because it reads the sign-in state from the connected
                    // instance.
                    analytics.TrackStartSession(new FirstStartUpDateProvider().GetDaysSinceFirstStartUp(),
                        BrivoVia.Instance.CurrentUser.IsLogged, IsFirstAppLaunch);

                    bool isRunningAsUwp = new UwpIdentifier().IsRunningAsUwp();
                    if (isRunningAsUwp)
                    {
                        // The store connection is resolved and initialized only when running as
                        // UWP.
                        WindowsStoreConnect winStoreInit = container.Resolve<WindowsStoreConnect>();
                        await winStoreInit.Init();
                    }

                    viewModel = container.Resolve<MainWindowViewModel>();
                    WidgetWindowService mainWindowService = container.Resolve<WidgetWindowService>();
                    // The widget is configured before the view model's Init, so Init works with a
                    // wired-up widget.
                    mainWindowService.ConfigureWidget(viewModel);

                    var startSilent = ShouldStartSilent(e.Args);

                    // With the silent flag set, the view model starts without the caller asking
                    // for the widget to be shown.
                    await viewModel.Init(startSilent);

                    if (AppConfiguration.AutomationTestModeEnabled)
                    {
                        // Test mode hands the container to the test dialogs and shows the widget
                        // at once.
                        TelreZoTestDialogsProvider.Container = container;
                        mainWindowService.Activate();
                    }
                }
                catch (Exception exception)
                {
                    logger.LogError("Synchronizer start failed!", exception);
                    // Logged first so the cause lands in the log file before the dispatcher raises
                    // the exception.
                    throw;
                }
            }));
        }
    }
    /// <summary>
    /// Releases in order: view model, mutex (so a new launch can become the first copy), Cef, the
    /// update notice, then the end of the analytics session.
    /// </summary>
    protected override void OnExit(ExitEventArgs e)
    {
        base.OnExit(e);
        viewModel?.Dispose();
        instanceMutex.Dispose();
        CefLoader.Unload();
        AutoUpdateSettings.NotifyApplicationClosing();
        var analytics = new MiraLor.Utils.Analytics.Analytics();
        analytics.TrackEndSession(BrivoVia.Instance.CurrentUser.IsLogged);
    }

    private void InitCef()
    {
        CefLoader.Setup(new CefAppSettings());
        // Setup must run first so that the browser engine starts with these settings.
        CefLoader.EnsureInitialized();
    }

    /// <summary>
    /// Both using declarations dispose the process registry and the shared settings at method end,
    /// so Select must finish reading the language inside this method. It returns the selected code,
    /// or null.
    /// </summary>
    private string? SetupUILanguage(string sharedSettingsDataFile)
    {
        using var processRegistry = new QuareFen.Windows.Diagnostics.ProcessRegistryFactory().CreateProcessRegistry(
            QuareFen.Windows.Diagnostics.ProcessIdentificationFactory.CreateProcessIdentification(QuareFen.Windows.Diagnostics.ProcessType.TelreZo));
        using var sharedSettings = new OfficeSuite.Settings.SharedSettingsRepository(sharedSettingsDataFile, name =>
        {
            // Each named cross-process event gets its own handler, tied to this process's registry
            // entry.
            var handler = new QuareFen.Windows.Threading.CrossProcessEventHandler(name, processRegistry);
            return new QuareFen.Core.Contracts.Owned<QuareFen.Threading.ICrossProcessEventHandler>(handler, handler);
        });
        ILanguageSettings settings = new MiraLor.Localization.LanguageSettings(sharedSettings);
        UILanguageDefinitions uILanguageDefinitions = new UILanguageDefinitions();
        IUILanguageStore uILanguageStore =
            new UILanguageStore(uILanguageDefinitions, settings);
        return new CultureSelector(uILanguageStore, uILanguageDefinitions, container.Resolve<IAppResourcesProvider>(), container.Resolve<ILogger>(), container.Resolve<QuareFen.Telemetry.ITelemetry>())
            .Select();
    }

    private void SetupLocalization()
    {
        LocalizersRegistry.ActiveLocalizer = new Localizer(
            (id) => Resources[id] as LString
        );
    }

    private void SetupVisualStudio2013PaletteUIOverrides()
    {
        // Prepares the default brushes before any window is created.
        VisualStudio2013PaletteUIOverrides.PrepareDefaultBrushes();
    }

    private void SetupDBMigrations(ILogger logger)
    {
        try
        {
            var migrationExecutor = container.Resolve<IMigrationsExecutor>();
            // A failure is logged and rethrown, so startup stops instead of running on an old
            // schema.
            migrationExecutor.Migrate();
        }
        catch (Exception ex)
        {
            logger.LogError("Database migration failed: ", ex);
            throw;
        }
    }

    private void RegisterForWin10Notifications()
    {
        var isWindows10OrHigher = Windows10Detector.IsWindows10OrHigher();

        // Below Windows 10, toast activation is not registered at all.
        if (!isWindows10OrHigher) return;

        // The app id and COM server are registered before the activator, which relies on them.
        DesktopNotificationManagerCompat
            .RegisterAumidAndComServer<SynchronizerNotificationActivator>("Quarefen.OfficeSuite.TelreZo");

        DesktopNotificationManagerCompat.RegisterActivator<SynchronizerNotificationActivator>();
    }

    private void RegisterLogFile(string logFilePath)
    {
        try
        {
            // Any failure is ignored, so problems with error reporting never block startup.
            ErrorReporting.RegisterFile(logFilePath, "Synchronizer Main Log File", (uint)ReportingOrder.Log);
        }
        catch
        {
        }
    }

    private bool ShouldStartSilent(string[] args)
    {
        // An empty argument list gives false; "--Silent" matches, but "silently" does not.
        return args.Any(arg => IsSilentArgument(arg));
    }

    private bool IsSilentArgument(string argument)
    {
        return argument.TrimStart('-', '/').Equals(SilentArgument, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Both flags give Both and PubNub alone gives PubNub. Firebase alone, or neither flag, gives
    /// Firebase; for example, UseFirebase=false and UsePubNub=false still returns Firebase.
    /// </summary>
    private MessagingType GetMessagingType(bool isUwp)
    {
        SynchronizerConfiguration synchronizerConfiguration;

        if (isUwp)
        {
            // UWP builds read their settings from the UWP tag manager provider, and desktop builds
            // from the other one.
            synchronizerConfiguration = container.Resolve<UwpTagManagerConfigProvider>().GetSynchronizerConfiguration();
        }
        else
        {
            synchronizerConfiguration = container.Resolve<DraraTorTagManagerConfigProvider>().GetSynchronizerConfiguration();
        }

        MessagingType messagingType;

        if (synchronizerConfiguration.UseFirebase && synchronizerConfiguration.UsePubNub)
        {
            messagingType = MessagingType.Both;
        }
        else if (synchronizerConfiguration.UsePubNub)
        {
            messagingType = MessagingType.PubNub;
        }
        else
        {
            messagingType = MessagingType.Firebase;
        }

        return messagingType;
    }

    //
    // Summary:
    //     Allows the specified process to set the foreground window when the calling
    //     process calls the SetForegroundWindow function.
    //
    // Parameters:
    //   dwProcessId:
    //     The process identifier of the process that will set the foreground window.
    //
    // Returns: If the function succeeds, the return value is nonzero.
    [DllImport("user32.dll")]
    private static extern bool AllowSetForegroundWindow(int dwProcessId);
}
