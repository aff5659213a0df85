/*
 * Runs the background auto-updater as a windowless WPF application derived from RenriNia.
 * OnStartup selects the UI language and exits at once if another instance already runs. Otherwise
 * it sets up analytics, builds the updates feed URL and creates the AutoUpdateController, then
 * starts update checks, a quit-command pipe server and subscriptions for language and channel
 * changes. Later events (update type changes, installer start, toast clicks, edition, language or
 * channel changes, a pipe quit) start or stop checks or shut the app down. Shutdown paths that set
 * _shouldRelaunch make App_Exit launch a fresh updater after teardown, and an unhandled exception
 * after the first minute relaunches it too.
 */
using System;
using System.Collections.Generic;
using CommonServiceLocator;
using QuareFen.Core;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.IO.Pipes;
using System.Threading;
using QuareFen.Logging;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor;
using MiraLor.AppMode;
using MiraLor.AutoUpdate;
using MiraLor.CommandLine;
using MiraLor.Controls.FileMenuWindow.Account;
using MiraLor.Localization;
using MiraLor.BrivoVia;
using MiraLor.BrivoVia.AppInfo;
using MiraLor.BrivoVia.Features;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Partners;
using MiraLor.ResourceManagement;
using MiraLor.TagManager;
using MiraLor.TagManager.Providers.AppLinks;
using MiraLor.TagManager.Providers.GoogleAnalytics;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.Utils.ProductName;
using OfficeSuite;
using OfficeSuite.Localization;
using OfficeSuite.Settings;
using AutoUpdate.AutoUpdateStorage;
using AutoUpdate.Notifications;
using AutoUpdate.Notifications.Activator;
using QuareFen.Telemetry;
using MiraLor.TagManager.Providers.ABTests;
using OfficeSuite.TagManager.GarnoVia.Fetch;
using System.Reflection;
using AutoUpdate.TagManager;
using QuareFen.Core.Contracts;
using QuareFen.Configuration.Installer;

namespace AutoUpdate;

/// <summary>
/// Base for product-specific updaters; subclasses fill the abstract members, which OnStartup reads
/// while wiring the controller, the pipe server and notifications.
/// </summary>
public abstract class AutoUpdateApplication : RenriNia
{
    protected AutoUpdateController AutoUpdateService { get; private set; }
    /// <summary>
    /// Passed to the AutoUpdateController at startup; a subclass overrides it to false to forbid
    /// skipping updates.
    /// </summary>
    protected virtual bool CanSkipUpdates { get; } = true;

    /// <summary>
    /// Command-line key whose presence marks a launch after an install and whose value is forwarded
    /// as the last install result.
    /// </summary>
    private const string InstallResultArgumentName = "install_result";
    /// <summary>
    /// Executable that StartSynchronizerSilently looks for in the entry assembly's folder.
    /// </summary>
    private const string SynchronizerExe = "TelreZo.exe";
    private readonly string CollabServiceName = "OfficeSuite.Collaboration";
    /// <summary>
    /// Named pipe the collaboration process reads QuitCommand from when the installer starts.
    /// </summary>
    private readonly string CollabServicePipe = "E969CBA6-3423-42B8-8D95-5381FD1437C5";
    private readonly string QuitCommand = "Quit!";
    private readonly string tagManagerContainerId;


    private IGA4Analytics ga4Analytics;
    private const string GA4AnalyticsModuleName = "Auto_Updater";

    private ServiceApplication _serviceApp;
    private Promotions.PromotionsManager _promotionsManager;
    /// <summary>
    /// Set by each path that needs a fresh updater (edition, language or channel change) just
    /// before shutting down; App_Exit reads it to relaunch.
    /// </summary>
    private bool _shouldRelaunch;
    private string _appLanguageLangCode;
    private TagManagerFilePeriodicDownloader tagManagerPeriodicDownloader;
    private LanguageSettings languageSettings;
    private ISharedSettingsRepository sharedSettingsRepository;
    private IDisposable uiLanguageChangedSubscription;
    /// <summary>
    /// Cached parse of the startup arguments, filled on the first GetCommandLineArguments call.
    /// </summary>
    private Dictionary<string, string> parsedArguments;

    #region Abstract
    protected abstract string TAG { get; }
    protected abstract string PipeServerName { get; }
    protected abstract string AnalyticsModuleId { get; }
    protected abstract IEnumerable<string> ProductApps { get; }
    protected abstract bool CheckSynchronizer { get; }
    protected abstract string BalloonNotificationIconPath { get; }
    protected abstract string UpToDateStringKey { get; }
    protected abstract string NewUpdateAvailableStringKey { get; }
    protected abstract string NewUpdateAvailableTooltipStringKey { get; }
    protected abstract void RegisterForWin10Notifications();
    protected abstract void SubscribeForToastNotifications(EventHandler<NotificationActivatedArgs> handler);
    #endregion

    private IUpdateChannelStore updateChannelStore;

    public AutoUpdateApplication(string name, string instanceName, string tagManagerContainerId) : base(PathConstants.AutoUpdaterSettingFile, name, AppConfiguration.TelemetryHost)
    {
        _serviceApp = new ServiceApplication(instanceName);
        this.tagManagerContainerId = tagManagerContainerId;
    }

    protected override void OnStartup(StartupEventArgs e)
    {
        var commandLineArguments = GetCommandLineArguments(e);
        UILanguageDefinitions uiLanguageDefinitions = new UILanguageDefinitions();
        sharedSettingsRepository = ServiceLocator.Current.GetInstance<ISharedSettingsRepository>();
        languageSettings = new LanguageSettings(sharedSettingsRepository);
        UILanguageStore uiLanguageStore = new UILanguageStore(uiLanguageDefinitions, languageSettings);
        CultureSelector selector = new CultureSelector(uiLanguageStore, uiLanguageDefinitions,
            ServiceLocator.Current.GetInstance<QuareFen.Core.Contracts.Interfaces.IAppResourcesProvider>(), ServiceLocator.Current.GetInstance<QuareFen.Core.Contracts.Interfaces.ILogger>(), ServiceLocator.Current.GetInstance<QuareFen.Telemetry.ITelemetry>());
        var initialLanguage = selector.Select();

        // Language selection above runs even in a second instance; only the instance that is not
        // already running continues.
        if (!IsAlreadyRunning())
        {
            // With no windows to keep the app alive, only an explicit Shutdown ends it.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;

            LogAssemblyInfo();

            HWAccelerationUtils.DetectAutoDisableAcceleration();

            var installDataRegistries = ServiceLocator.Current.GetInstance<IInstallDataRegistries>();
            installDataRegistries.TryReadReferrer(out var referrer);

            InitAnalytics(
                ServiceLocator.Current.GetInstance<IABTestGroup>(),
                referrer,
                ServiceLocator.Current.GetInstance<IGoogleAnalyticsConfig>()
            );
            OperatingSystemVersionProvider operatingSystemVersionProvider = new OperatingSystemVersionProvider();


            Exit += App_Exit;
            // Exit is subscribed before base startup, so App_Exit runs on whichever path later
            // shuts the app down.
            base.OnStartup(e);

            BrivoVia.Instance.InitFinished += BrivoViaInitFinished;
            var languageProvider = new QuareFen.BrivoVia.BrivoViaLanguageProvider();
            var brivoViaLanguage = languageProvider.GetLanguageOrDefault(initialLanguage);
            var productFeatures = ServiceLocator.Current.GetInstance<IProductFeatures>();
            // Initialization continues asynchronously; the tag manager and promotions wait for
            // InitFinished.
            BrivoVia.Instance.InitAsync(brivoViaLanguage, productFeatures.Features);
            BrivoVia.Instance.ApplicationMode.ModeChanged += ApplicationMode_ModeChanged;

            var productNameProvider = ServiceLocator.Current.GetInstance<IProductNameProvider>();
            var appLinksConfigProvider = ServiceLocator.Current.GetInstance<IAppLinksConfigProvider>();

            DraraTorUrlBuilder wpfOfficeSuiteUrlBuilder = new DraraTorUrlBuilder(
                new PartnerRegistryProvider(installDataRegistries), 
                productNameProvider,
                appLinksConfigProvider,
                installDataRegistries,
                new EldaNixIdentity(AnalyticsModuleId));
            var oneOffEdition = BrivoVia.Instance.ApplicationMode.OneOffEdition;
            BinaryPlatform binaryPlatform = new BinaryPlatform();
            var binaryPlatformName = binaryPlatform.GetPlatform();
            var appInfo = ServiceLocator.Current.GetInstance<IAppInfo>();
            updateChannelStore = ServiceLocator.Current.GetInstance<IUpdateChannelStore>();
            // The feed URL fixes the current edition, platform, OS build and update channel, so a
            // change to edition or channel only takes effect after a restart.
            string updatesURL = wpfOfficeSuiteUrlBuilder.BuildUpdatesFeedUrl(appInfo.AppId, binaryPlatformName, oneOffEdition, operatingSystemVersionProvider.CurrentBuild, updateChannelStore.GetUpdateChannel());
            Log.WriteRelease(TAG, $"UpdatesURL = {updatesURL}");

            ga4Analytics = ServiceLocator.Current.GetInstance<IGA4Analytics>();

            AutoUpdateService = new AutoUpdateController(
                  3
                , updatesURL
                , ProductApps
                , CheckSynchronizer
                , BalloonNotificationIconPath
                , NewUpdateAvailableStringKey
                , NewUpdateAvailableTooltipStringKey
                , CanSkipUpdates
                , ga4Analytics
                , sharedSettingsRepository
            );

            AutoUpdateService.UpdateTypeChanged += AutoUpdate_UpdateTypeChanged;


            AutoUpdateService.InstallerStarted += AutoUpdateService_InstallerStarted;

            SubscribeForToastNotifications(NotificationActivator_ToastActivated);

            RegisterForWin10Notifications();

            // Check if update succeeded
            if (commandLineArguments.TryGetValue(InstallResultArgumentName, out var lastInstallResult)
                && AutoUpdateSettings.StartSynchronizerOnNextLaunch)
            {
                StartSynchronizerSilently();
            }
            // Cleared on every normal startup, so a request to start the synchronizer is honored
            // at most once, and only on a launch that carries install_result.
            AutoUpdateSettings.StartSynchronizerOnNextLaunch = false;

            new QuarefenRegistries().TryReadNoUpdates(out var noUpdates);
            // Start the update checks now if we are allowed
            if (ShouldStartUpdates(noUpdates))
            {
                // lastInstallResult is null when the argument was absent, so the controller starts
                // with no install result.
                StartUpdates(lastInstallResult);
            }

            // Lets another process end this updater by sending a quit command over PipeServerName.
            StartPipeServer(PipeServerName);
            ControlsManager.Initialize(new ServiceCommands(), "");

            if (!string.IsNullOrEmpty(lastInstallResult))
            {
                Log.WriteRelease(TAG, $"Last install finished with result {lastInstallResult}");
                Log.WriteRelease(TAG, $"Auto update failed {AutoUpdateSettings.AutomaticUpdateFailuresCount} times.");
            }

            // Remembered so LanguageChanged can compare against the language the UI started with.
            _appLanguageLangCode = uiLanguageStore.GetLanguage().LangCode;
            Log.WriteRelease(TAG, $"Start with Language: {_appLanguageLangCode}");
            // Notifications are posted to the UI thread's synchronization context, so
            // LanguageChanged can call Shutdown directly.
            uiLanguageChangedSubscription = sharedSettingsRepository.SubscribeForNotifications<IUILanguageDetails>(LanguageChanged, SynchronizationContext.Current);
            updateChannelStore.UpdateChannelChanged += OnBetaChannelSettingsChanged;
        }
        else
        {
            // A second instance shuts down while still passing startup to the base class; Exit was
            // not subscribed on this path, so App_Exit does not run.
            Shutdown();
            base.OnStartup(e);
        }
    }

    /// <summary>
    /// Parses e.Args once; later calls return the cached dictionary even if they pass other event
    /// args.
    /// </summary>
    private Dictionary<string, string> GetCommandLineArguments(StartupEventArgs e)
    {
        if (parsedArguments == null)
        {
            var commandLineArgumentsParser = new CommandLineArgumentsParser();
            parsedArguments = commandLineArgumentsParser.Parse(e.Args);
        }

        return parsedArguments;
    }

    protected void ShowUpToDateDialogIfNecessary(StartupEventArgs e)
    {
        // Shows the up-to-date message only when launched with a "ui" argument and no pending
        // update version is stored.
        if (GetCommandLineArguments(e).ContainsKey("ui") &&
            string.IsNullOrEmpty(AutoUpdateSettings.PendingUpdateVersion))
        {
            GaldeTix.Show(LocalizersRegistry.Localize(UpToDateStringKey));
        }
    }

    protected bool IsAlreadyRunning()
    {
        if (_serviceApp.IsAlreadyRunning())
        {
            Log.WriteRelease(TAG, "Already running.");
            return true;
        }
        return false;
    }

    /// <summary>
    /// Re-evaluated whenever the controller reports a change in update type. Checks start if they
    /// are now allowed and not running, or stop if they are now disabled while running; otherwise
    /// nothing changes, and null means no install result is forwarded.
    /// </summary>
    private void AutoUpdate_UpdateTypeChanged()
    {
        new QuarefenRegistries().TryReadNoUpdates(out var noUpdates);
        if (ShouldStartUpdates(noUpdates))
        {
            StartUpdates(null);
        }
        else if (ShouldStopUpdates())
        {
            StopUpdates();
        }
    }

    /// <summary>
    /// Before the installer runs, this updater is queued to shut down and the collaboration process
    /// is asked to quit.
    /// </summary>
    private void AutoUpdateService_InstallerStarted(object sender, EventArgs e)
    {
        StopService();
        StopService(CollabServiceName, CollabServicePipe);
    }


    /// <summary>
    /// Acts only when a process named serviceName exists. Connect waits up to 5000 ms and throws on
    /// timeout; the catch logs that, so no failure escapes.
    /// </summary>
    private void StopService(string serviceName, string pipeName)
    {
        try
        {
            var processes = Process.GetProcessesByName(serviceName).ToArray();
            if (processes.Count() > 0)
            {
                Log.WriteRelease(TAG, $"Found {serviceName} proccess");
                using var pipeClient =
                    new NamedPipeClientStream(".", pipeName, PipeDirection.Out);
                pipeClient.Connect(5000);
                if (pipeClient.IsConnected)
                {
                    Log.WriteRelease(TAG, $"Connected to pipe for service {serviceName}");
                    // Declared after pipeClient, so the writer is disposed first and flushes the
                    // quit text before the pipe closes.
                    using var sw = new StreamWriter(pipeClient);
                    sw.Write(QuitCommand);
                    Log.WriteRelease(TAG, $"Stop meesage sent to service {serviceName}");
                }
                else
                {
                    Log.WriteRelease(TAG, $"Failed to connect to pipe for service {serviceName}");
                }
            }
            else
            {
                Log.WriteRelease(TAG, $"{serviceName} proccess is not running");
            }
        }
        catch (Exception ex)
        {
            Log.WriteRelease(TAG, $"Failed to stop {serviceName} {ex}");
        }

        // Runs even after a failure, waiting for the collaboration processes to exit.
        WaitForProcessToExit(CollabServiceName);
    }

    /// <summary>
    /// WaitForExit(3000) returns on timeout without killing the process; two stuck processes, for
    /// example, delay this by about 6 seconds.
    /// </summary>
    private void WaitForProcessToExit(string processName)
    {
        var processes = Process.GetProcessesByName(processName).ToArray();

        foreach (var process in processes)
        {
            process.WaitForExit(3000);
        }
    }

    public void StopService()
    {
        // Queued on the dispatcher because callers include the pipe server and installer events,
        // which may not run on the UI thread.
        Dispatcher.BeginInvoke(() => { Shutdown(); });
    }

    private void StopUpdates()
    {
        AutoUpdateService.Stop();
    }

    private void StartUpdates(string lastInstallResult)
    {
        AutoUpdateService.Start(lastInstallResult);
    }

    private void NotificationActivator_ToastActivated(object sender, NotificationActivatedArgs e)
    {
        // Arguments with the "ToastArgs:" prefix go to the general product toast handler; any
        // other toast is an update toast handled by the controller.
        if (e.InvokedArgs.StartsWith("ToastArgs:"))
        {
            OfficeSuiteToastNotification.ToastActivated(e.InvokedArgs);
        }
        else
        {
            AutoUpdateService.ToastActivated(e.InvokedArgs);
        }
    }

    private void ApplicationMode_ModeChanged(object sender, ApplicationModeChangedEventArgs e)
    {
        // Mode changes may be raised off the UI thread; Shutdown must run on the dispatcher, so
        // the check runs inline or is queued there.
        if (Current.Dispatcher.CheckAccess())
        {
            ShoutDownIfNeeded(e);
        }
        else
        {
            Current.Dispatcher.BeginInvoke((System.Action)(() => ShoutDownIfNeeded(e)));
        }
    }

    private void ShoutDownIfNeeded(ApplicationModeChangedEventArgs e)
    {
        // Only a flip of the one-off flag matters, since the feed URL and the synchronizer
        // arguments depend on it; other mode changes are ignored.
        if (e.OldMode.IsOneOff != e.NewMode.IsOneOff)
        {
            _shouldRelaunch = true;
            var oneOffEdition = BrivoVia.Instance.ApplicationMode.OneOffEdition;

            Log.WriteRelease(TAG, $"One Off Edition changed to: '{oneOffEdition}'. Updater will be restarted.");

            Shutdown();
        }
    }

    private void LanguageChanged(IEnumerable<string> propertiesChanged)
    {
        // Changes to other language properties are ignored.
        if (propertiesChanged.Any(propertyName => propertyName == nameof(IUILanguageDetails.LangCode)))
        {
            Log.WriteRelease(TAG, "Settings UserLanguage changed: LangCode");
            var langCode = languageSettings.LanguageDetails.LangCode;
            // Prefix test: a startup code "en-US" with new code "en" counts as unchanged, while
            // "de" triggers a restart; a null code on either side never restarts.
            if (langCode != null &&
                _appLanguageLangCode != null &&
                !_appLanguageLangCode.StartsWith(langCode, StringComparison.OrdinalIgnoreCase))
            {
                _shouldRelaunch = true;
                Log.WriteRelease(TAG, $"Language changed. Old language: {_appLanguageLangCode}. New language: {langCode} Should restart updater: {_shouldRelaunch}.");
                Shutdown();
            }
        }
    }

    /// <summary>
    /// The channel is part of the feed URL built at startup, so any change restarts the updater
    /// through the dispatcher.
    /// </summary>
    private void OnBetaChannelSettingsChanged(object sender, EventArgs e)
    {
        _shouldRelaunch = true;
        Log.WriteRelease(TAG, $"'{nameof(updateChannelStore)}' changed to '{updateChannelStore.GetUpdateChannel()}'. Updater will be restarted.");
        StopService();
    }

    private void BrivoViaInitFinished(object sender, EventArgs e)
    {
        // Tag manager downloading runs only when a container id was given; promotions start either
        // way once initialization finishes.
        if (!string.IsNullOrEmpty(tagManagerContainerId))
        {
            var creator = new TagManagerPeriodicDownloaderCreator(tagManagerContainerId, new AutoUpdateTagManagerSettingsStorage());
            tagManagerPeriodicDownloader = creator.Create();
            tagManagerPeriodicDownloader.Start(SyncMode.UpdateOnlyIfExpired);
        }

        StartPromotionsIfAllowed();
    }

    private void InitAnalytics(
        IABTestGroup abTestGroup, 
        string referrer,
        IGoogleAnalyticsConfig googleAnalyticsConfig)
    {
        // The null-conditional leaves daysFromFirstStart null when no provider is returned.
        string daysFromFirstStart = ServiceLocator.Current.GetInstance<IFirstStartUpDateProvider>()?.GetDaysSinceFirstStartUp();
        IUpdateChannel updateChannel = ServiceLocator.Current.GetInstance<IUpdateChannel>();
        var installDataRegistries = ServiceLocator.Current.GetInstance<IInstallDataRegistries>();
        
        MSGA4Analytics.Init(
            true,
            ServiceLocator.Current.GetInstance<QuareFen.Core.Contracts.Interfaces.ILogger>(),
            googleAnalyticsConfig,
            referrer,
            abTestGroup,
            new DimensionChannel(new PartnerRegistryProvider(installDataRegistries), BrivoVia.Instance),
            () => GA4AnalyticsModuleName,
            daysFromFirstStart, 
            updateChannel,
            installDataRegistries,
            BrivoVia.Instance.ApplicationMode,
            BrivoVia.Instance,
            ServiceLocator.Current.GetInstance<QuareFen.BrivoVia.IDeviceInfoLoader>());
    }

    /// <summary>
    /// Teardown order: Deinitialize runs first and also removes this handler, then a relaunch if
    /// one was requested, then disposal of the configuration, the tag manager downloader and shared
    /// disposables.
    /// </summary>
    private void App_Exit(object sender, ExitEventArgs e)
    {
        Deinitialize();
        if (_shouldRelaunch)
        {
            RelaunchAutoUpdater();
        }

        AutoUpdateConfiguration.Dispose();
        tagManagerPeriodicDownloader?.Dispose();

        ServiceLocator.Current.GetInstance<ApplicationShutDownDisposables>()?.Dispose();
    }

    private void Deinitialize()
    {
        // Nulling the field makes a second call skip disposal.
        if (_serviceApp != null)
        {
            _serviceApp.Dispose();
            _serviceApp = null;
        }

        uiLanguageChangedSubscription?.Dispose();

        AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;
        updateChannelStore.UpdateChannelChanged -= OnBetaChannelSettingsChanged;
        Exit -= App_Exit;
    }

    /// <summary>
    /// Relaunches only if the process has lived longer than one minute. A crash 30 seconds after
    /// start, for example, is not relaunched, so a crash during startup does not loop.
    /// </summary>
    private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        Deinitialize();

        var lifeSpan = DateTime.Now - Process.GetCurrentProcess().StartTime;
        const int minLifeSpanTime = 1; // 1 minute
        if (lifeSpan > TimeSpan.FromMinutes(minLifeSpanTime))
        {
            RelaunchAutoUpdater();
        }
    }

    private void RelaunchAutoUpdater()
    {
        ServiceLocator.Current.GetInstance<IServiceLauncher>().Launch();
    }

    private void StartPipeServer(string pipeServerName)
    {
        _serviceApp.ListenForQuitCommand(pipeServerName, PipeServer_QuitCommandReceived);
    }

    private void PipeServer_QuitCommandReceived()
    {
        Log.WriteRelease(TAG, "Received quit command");
        StopService();
    }

    /// <summary>
    /// Promotions stay on unless the install's partner reads as Briveria.
    /// </summary>
    private bool ArePromotionsAllowed()
    {
        // Promotions are off only for the BRIVERIA partner.
        var promoAllowed = true;

        if (promoAllowed)
        {
            promoAllowed = !IsBriveriaPartner();
        }

        return promoAllowed;
    }

    private bool IsBriveriaPartner()
    {
        var provider = new PartnerRegistryProvider(ServiceLocator.Current.GetInstance<IInstallDataRegistries>());
        // A partner that cannot be read counts as not Briveria, so promotions run.
        return provider.TryProvide(out PartnerName partnerName) && partnerName == PartnerName.Briveria;
    }

    private void StartPromotionsIfAllowed()
    {
        if (ArePromotionsAllowed())
        {
            _promotionsManager = new Promotions.PromotionsManager(BalloonNotificationIconPath, ProductApps, sharedSettingsRepository, ga4Analytics);
            _promotionsManager.Start();
        }
    }

    /// <summary>
    /// All three must hold: no registry block, the controller not disabled, and checks not already
    /// running.
    /// </summary>
    private bool ShouldStartUpdates(bool noUpdates)
    {
        return noUpdates == false &&
               AutoUpdateService.IsUpdateDisabled() == false &&
               AutoUpdateService.IsStarted == false;
    }

    /// <summary>
    /// Stops only when updates are now disabled and checks are running.
    /// </summary>
    private bool ShouldStopUpdates()
    {
        return AutoUpdateService.IsUpdateDisabled() &&
               AutoUpdateService.IsStarted;
    }

    private void StartSynchronizerSilently()
    {
        try
        {
            var updaterPath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), SynchronizerExe);
            const string type = nameof(AutoUpdateController);
            Log.WriteRelease(type, $"Starting Synchronizer silently at path '{updaterPath}'");
            // One-off editions get /silentPromo instead of /silent. Any failure, such as a missing
            // file, is logged and swallowed.
            Process.Start(new ProcessStartInfo()
            {
                FileName = updaterPath,
                Arguments = BrivoVia.Instance.ApplicationMode.IsOneOff ? "/silentPromo" : "/silent",
                UseShellExecute = true
            });
        }
        catch (Exception ex)
        {
            Log.WriteRelease(nameof(AutoUpdateController), $"Failed to start Synchronizer from auto updater with error {ex}.");
        }
    }
}
