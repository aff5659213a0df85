/*
 * Collects GA4 tracking calls from any thread into an unbounded channel and sends them from a
 * single background worker loop, so callers never wait on the network. TrackEvent, PauseTracking
 * and ResumeTracking start that worker on first use. TrackEvent stamps each event with the current
 * time and enqueues it, while pause and resume become queued markers. Whenever the config-changed
 * handler has flagged it, the worker refreshes the A/B group, measurement config, transport config
 * and request factory. It then turns each queued item into a pause or resume call on the analytics
 * service, or into a built event sent with the current transport config. Dispose closes the
 * channel, cancels the worker and waits up to a second for it to stop.
 */
using System.Threading.Channels;
using System.Windows;
using QuareFen.Configuration.Installer;
using QuareFen.Constants.AppInfo;
using QuareFen.Core.Contracts.DeviceIdentification;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.GA4Analytics;
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.Data;
using QuareFen.Utils;
using QuareFen.Windows;
using MiraLor.ABTests;
using MiraLor.AppMode;
using QuareFen.Monetization.Premium;
using MiraLor.AutoUpdate;
using MiraLor.Partners;
using MiraLor.TagManager.Providers.ABTests;
using MiraLor.TagManager.Providers.GoogleAnalytics;
using OfficeSuite.TagManager.GoogleAnalytics;
using Factory = QuareFen.GA4Analytics.EventRequest.Factory;

namespace MiraLor.Utils.Analytics;

public sealed class AnalyticsClient : IAnalyticsTracker, IDisposable
{
    private readonly IReferrerProvider referrerProvider;
    private readonly ILogger logger;
    private readonly string moduleName;
    private readonly IDimensionChannelNameProvider dimensionChannelNameProvider;
    private readonly IGoogleAnalyticsConfig googleAnalyticsConfig;
    private readonly IABTestGroup abTestGroupConfig;
    private readonly IAnalyticsService analyticsService;
    private readonly string daysSinceFirstStartup;
    private readonly IPremiumState applicationMode;
    private readonly IDeviceIdProvider deviceIdProvider;
    private readonly IDeploymentContext deploymentContext;
    private readonly ICountryCodeProvider countryCodeProvider;
    private readonly bool debugView;
    private readonly IBrivoViaService brivoViaService;
    private readonly IUpdateChannel updateChannel;
    private readonly IInstallDataRegistries installDataRegistries;
    private readonly Lazy<string> lazyLanguage;
    private readonly Lazy<string> lazyCountry;
    private readonly Lazy<DeviceInfo2> lazyDeviceInfo;
    private readonly Lazy<string> lazyAppId;
    private readonly Lazy<string> lazyDownloadWebSite;
    private readonly Lazy<string> lazyDownloadPagePath;
    private Lazy<string> lazyClientId;

    /// <summary>
    /// One queued item: a tracking event when both flags are false, or a pause or resume marker.
    /// Markers travel in the same channel as events, so the analytics service sees them in the same
    /// order as the calls that produced them.
    /// </summary>
    private readonly record struct QueuedEvent
    {
        public string Name { get; init; }
        public Dictionary<string, object> Parameters { get; init; }
        public long TimestampMicros { get; init; }
        public bool IsPause { get; init; }
        public bool IsResume { get; init; }

        public static QueuedEvent ForTrackingEvent(string name, Dictionary<string, object> parameters, long timestampMicros) => new()
        {
            Name = name,
            Parameters = parameters,
            TimestampMicros = timestampMicros,
        };

        public static QueuedEvent ForPause() => new() { IsPause = true };
        public static QueuedEvent ForResume() => new() { IsResume = true };
    }

    /// <summary>
    /// Unbounded, so TryWrite fails only after Dispose has completed the writer; from then on, new
    /// items are dropped without an error.
    /// </summary>
    private readonly Channel<QueuedEvent> eventsChannel = Channel.CreateUnbounded<QueuedEvent>();
    private readonly CancellationTokenSource shutdownCts = new();

    // Guards Dispose vs. the lazy start, so we never read the task after Dispose has joined.
    private readonly object startLock = new();

    // AsyncLocal makes the flag flow implicitly through async calls on ProcessQueueAsync.
    // Async continuations run on various TP threads, so a plain [ThreadStatic] would read false.
    private static readonly System.Threading.AsyncLocal<bool> insideProcessQueue = new();

    /// <summary>
    /// Volatile because callers on any thread flip it; PauseTracking uses it to send the engagement
    /// event once per active-to-paused transition.
    /// </summary>
    private volatile bool trackingActive = true;
    private bool disposed;

    /// <summary>
    /// These four are written by RefreshDataProvidersAsync and read by BuildEvent and the send
    /// call, all inside the worker loop.
    /// </summary>
    private string abTestGroup;
    private Factory requestFactory;
    private GoogleAnalyticsConfiguration ga4Config;
    private TransportConfig transportConfig;
    /// <summary>
    /// Null until EnsureStarted runs the worker; Dispose reads it under startLock to know whether
    /// there is a task to wait for.
    /// </summary>
    private Task processQueueTask;

    // Set to 1 by the config-changed handler, read+cleared by the worker at batch boundaries.
    private int configDirty = 1;

    /// <summary>
    /// Only stores dependencies and prepares lazy values; no worker starts until the first tracking
    /// call. It subscribes to config changes, and Dispose is where that subscription is removed.
    /// </summary>
    public AnalyticsClient(
        ILogger logger,
        IGoogleAnalyticsConfig googleAnalyticsConfig,
        string moduleName,
        IAnalyticsService analyticsService,
        IReferrerProvider referrerProvider,
        IABTestGroup abTestGroup,
        IDimensionChannelNameProvider dimensionChannel,
        string daysSinceFirstStartup,
        IUpdateChannel updateChannel,
        IInstallDataRegistries installDataRegistries,
        IPremiumState applicationMode,
        IBrivoViaService brivoViaService,
        IDeviceInfoLoader deviceInfoLoader,
        IDeviceIdProvider deviceIdProvider,
        IDeploymentContext deploymentContext,
        ICountryCodeProvider countryCodeProvider,
        BrivoViaAppInfo appInfo,
        bool debugView)
    {
        this.logger = logger;
        this.moduleName = moduleName;
        this.googleAnalyticsConfig = googleAnalyticsConfig;
        this.referrerProvider = referrerProvider;
        abTestGroupConfig = abTestGroup;
        dimensionChannelNameProvider = dimensionChannel;
        this.daysSinceFirstStartup = daysSinceFirstStartup;
        this.updateChannel = updateChannel;
        this.installDataRegistries = installDataRegistries;
        this.applicationMode = applicationMode;
        this.brivoViaService = brivoViaService;
        this.deviceIdProvider = deviceIdProvider;
        this.deploymentContext = deploymentContext;
        this.countryCodeProvider = countryCodeProvider;
        this.debugView = debugView;
        // Passing false makes these Lazy instances unsynchronized; they are read only from
        // BuildEvent and BuildRequestFactory, which run inside the worker loop.
        lazyLanguage = new Lazy<string>(InitLanguage, false);
        lazyCountry = new Lazy<string>(InitCountry, false);
        lazyDeviceInfo = new Lazy<DeviceInfo2>(() => deviceInfoLoader.Load(), false);
        lazyAppId = new Lazy<string>(() => appInfo.AppId, false);
        lazyDownloadWebSite = new Lazy<string>(() => installDataRegistries.ReadDownloadWebSite(), false);
        lazyDownloadPagePath = new Lazy<string>(() => installDataRegistries.ReadDownloadPagePath(), false);
        // The client id is computed once per instance, so later factory rebuilds reuse the same
        // id.
        lazyClientId = new Lazy<string>(InitClientId, false);

        this.googleAnalyticsConfig.Changed += GoogleAnalyticsConfig_Changed;
        this.analyticsService = analyticsService;
    }

    internal string Module => moduleName;

    /// <summary>
    /// With no config loaded, or after a failed load, the measurement id and secret fall back to
    /// empty strings instead of null.
    /// </summary>
    private string MeasurementID => ga4Config?.MeasurementID ?? string.Empty;

    private string ApiSecret => ga4Config?.ApiSecret ?? string.Empty;

    private DeviceInfo2 DeviceInfo => lazyDeviceInfo.Value;

    /// <summary>
    /// True once the BrivoVia service reports any feature-check time; until then the license level
    /// is unknown.
    /// </summary>
    private bool HasCheckedForFeatures => (brivoViaService?.LastCheckForFeatures) is not null;

    /// <summary>
    /// Null until features have been checked, and BuildEvent then leaves license_level out. Trial
    /// is tested before premium, so InTrial true with IsPremium true gives "premium_trial". Both
    /// flags false gives "free".
    /// </summary>
    private string LicenseLevel => !HasCheckedForFeatures
        ? null
        : applicationMode?.InTrial == true
            ? "premium_trial"
            : applicationMode?.IsPremium == true ? "premium" : "free";

    public void TrackEvent(string name)
    {
        TrackEvent(name, null);
    }

    public void TrackEvent(string name, Dictionary<string, object> parameters)
    {
        EnsureStarted();

        // Millisecond precision scaled to microseconds: 1,700,000,000,123 ms becomes
        // 1,700,000,000,123,000 µs. The time is taken at call time, not when the worker sends the
        // event.
        var timestampMicros = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() * 1000;

        EnqueueTrackingEvent(name, parameters, timestampMicros);
    }

    private void EnsureStarted()
    {
        // Fast path: already started, avoid the lock on every TrackEvent call.
        if (processQueueTask is not null)
        {
            return;
        }

        lock (startLock)
        {
            // Throws only when Dispose ran before any start. After a start, the fast path returns,
            // and a later enqueue just fails quietly on the completed channel.
            ObjectDisposedException.ThrowIf(disposed, this);

            if (processQueueTask is not null)
            {
                return;
            }

            // Called before anything is enqueued, so on first start the channel is empty. The
            // worker logs, then yields at WaitToReadAsync, which lets this return while still
            // holding the lock.
            processQueueTask = ProcessQueueAsync();
        }
    }

    public void ResumeTracking()
    {
        trackingActive = true;

        EnsureStarted();

        // A resume marker is queued even when tracking was already active.
        EnqueueResume();
    }

    public void PauseTracking()
    {
        // Only the active-to-paused transition sends "cust_user_engagement", and it is queued
        // before the pause marker. Two PauseTracking calls in a row send it once but queue two
        // pause markers.
        if (trackingActive)
        {
            trackingActive = false;

            TrackEvent("cust_user_engagement");
        }

        EnsureStarted();

        EnqueuePause();
    }

    public void Dispose()
    {
        Task taskToAwait;
        lock (startLock)
        {
            // A second Dispose returns here, so cleanup runs only once.
            if (disposed)
            {
                return;
            }

            disposed = true;
            // Stays null when tracking never started, and then there is nothing to wait for.
            taskToAwait = processQueueTask;
        }

        // Don't accept new work. The worker drains whatever is already buffered, then exits.
        eventsChannel.Writer.TryComplete();

        // Cancel the shutdown *after* TryComplete so the in-flight WaitToReadAsync's own
        // cancellation path doesn't race with our completion. Either way, the worker exits cleanly.
        shutdownCts.Cancel();

        // Wait for a final drain (so in-flight events get sent) but never longer than
        // 1 seconds; closing the app shouldn't block for network timeouts.
        if (taskToAwait is not null)
        {
            try
            {
                // If the worker takes longer than one second, WaitAsync throws a TimeoutException,
                // which is only logged. Dispose then carries on without waiting for the worker any
                // longer.
                taskToAwait.WaitAsync(TimeSpan.FromSeconds(1)).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                logger.LogError(e);
            }
        }

        googleAnalyticsConfig.Changed -= GoogleAnalyticsConfig_Changed;

        shutdownCts.Dispose();
    }

    /// <summary>
    /// Single consumer of the channel. Each wake-up handles one batch: refresh the config if it was
    /// flagged, then read every item available at that moment.
    /// </summary>
    private async Task ProcessQueueAsync()
    {
        insideProcessQueue.Value = true;
        logger.LogInfo("GA4Analytics: ProcessQueueAsync started.");
        try
        {
            var ct = shutdownCts.Token;
            var reader = eventsChannel.Reader;

            // Returns false once the writer is completed and the channel is empty, which ends the
            // loop. A cancelled token raises OperationCanceledException instead, caught below.
            while (await reader.WaitToReadAsync(ct).ConfigureAwait(false))
            {
                // Reads and clears the flag atomically. It starts at 1, so the first batch loads
                // the config before its first send. A change that arrives mid-batch sets it again,
                // and the next wake-up refreshes.
                if (Interlocked.Exchange(ref configDirty, 0) != 0)
                {
                    try
                    {
                        // A refresh failure is logged and the batch is still sent with whatever
                        // values the fields hold.
                        await RefreshDataProvidersAsync();
                    }
                    catch (Exception e)
                    {
                        logger.LogError("GA4Analytics: Failed to refresh config.", e);
                    }
                }

                // Drains every item buffered now without awaiting, so several TrackEvent calls are
                // sent in a single pass.
                while (reader.TryRead(out var qEvent))
                {
                    try
                    {
                        if (qEvent.IsPause)
                        {
                            analyticsService.PauseTracking();

                            continue;
                        }

                        if (qEvent.IsResume)
                        {
                            analyticsService.ResumeTracking();

                            continue;
                        }

                        // Shared dimensions are read at send time, not enqueue time, so they
                        // reflect the state when the worker runs.
                        var ga4Event = BuildEvent(qEvent.Name, qEvent.Parameters, qEvent.TimestampMicros);

                        analyticsService.SendEvent(requestFactory.Build(ga4Event), transportConfig);
                    }
                    catch (Exception e)
                    {
                        // Per-item failures are logged and skipped, so one bad event does not stop
                        // the rest of the batch.
                        logger.LogError($"GA4Analytics: Failed to send event '{qEvent.Name}'.", e);
                    }
                }
            }
        }
        catch (OperationCanceledException)
        {
            // Shutdown cancellation during WaitToReadAsync is the normal exit path.
        }

        logger.LogInfo("GA4Analytics: ProcessQueueAsync ended.");
    }

    /// <summary>
    /// Adds the common dimensions to every event, then the optional license level and debug flag,
    /// then the caller's parameters last.
    /// </summary>
    private Event BuildEvent(string name, Dictionary<string, object> parameters, long timestampMicros)
    {
        var fields = new Event.Builder(name)
            .SetParameter("module", Module)
            .SetParameter("device_id", deviceIdProvider.GetDeviceId())
            .SetParameter("days_after_first_open", daysSinceFirstStartup)
            .SetParameter("ab_test_group", abTestGroup ?? string.Empty)
            .SetParameter("channel", dimensionChannelNameProvider?.Get())
            .SetParameter("logged_in", brivoViaService?.User?.IsLogged ?? false ? "yes" : "no")
            .SetParameter("app_version", ApplicationVersion.GetCurrentApplicationVersion().ToString())
            .SetParameter("application_id", lazyAppId.Value)
            .SetParameter("updateChannel", updateChannel?.GetUpdateChannel().ToString())
            .SetParameter("deployment_type", deploymentContext.DeploymentType.ToString())
            .SetParameter("download_web_site", lazyDownloadWebSite.Value)
            .SetParameter("download_page_path", lazyDownloadPagePath.Value)
            .SetParameter("installation_source", DeviceInfo.InstallationSource);

        var licenseLevel = LicenseLevel;
        if (licenseLevel is not null)
        {
            fields.SetParameter("license_level", licenseLevel);
        }

        // debug_mode is added only when debugView was set at construction.
        if (debugView)
        {
            fields.SetParameter("debug_mode", 1);
        }

        if (parameters is not null)
        {
            // Caller parameters come after the common ones, so they are applied with the same keys
            // last; a null dictionary adds nothing.
            foreach (KeyValuePair<string, object> param in parameters)
            {
                fields.SetParameter(param.Key, param.Value);
            }
        }

        return fields.Build(timestampMicros);
    }

    /// <summary>
    /// Runs on the worker whenever the config is flagged. Each read fails on its own to null and is
    /// logged, and the transport config and request factory are always rebuilt afterwards.
    /// </summary>
    private async Task RefreshDataProvidersAsync()
    {
        //ABTestGroup can't be accessed on background thread
        try
        {
            await Application.Current.Dispatcher.InvokeAsync(() => abTestGroup = abTestGroupConfig?.ABTestGroup);
        }
        catch (Exception e)
        {
            // On failure the group becomes null, which BuildEvent sends as an empty string.
            abTestGroup = null;
            logger.LogError("GA4Analytics: Failed to read ABTestGroup.", e);
        }

        try
        {
            ga4Config = googleAnalyticsConfig?.GetAnalyticsConfig();
        }
        catch (Exception e)
        {
            ga4Config = null;
            logger.LogError("GA4Analytics: Failed to read analytics config.", e);
        }

        // Built after ga4Config, so a missing config produces a transport with empty id and secret
        // rather than an exception here.
        transportConfig = new TransportConfig(MeasurementID, ApiSecret, debugView);
        requestFactory = BuildRequestFactory();
    }

    /// <summary>
    /// Builds the per-request identity and user properties. Client id, country and language are
    /// computed lazily on the first rebuild and then reused, while device info is loaded once and
    /// shared with BuildEvent.
    /// </summary>
    private Factory BuildRequestFactory()
    {
        var builder = new Factory.FactoryBuilder()
            .SetClientId(lazyClientId.Value)
            .SetUserId(brivoViaService.User.Account)
            .AddUserProperty("country", lazyCountry.Value)
            .AddUserProperty("language", lazyLanguage.Value)
            .AddUserProperty("referrer", referrerProvider.Referrer)
            .AddUserProperty("storage_tier", applicationMode?.Purchase?.StorageTier.ToString())
            .AddUserProperty("storage_size", applicationMode?.Purchase?.StorageSize.ToString())
            .AddUserProperty("os", DeviceInfo.OS)
            .AddUserProperty("os_version", DeviceInfo.WindowsVersion)
            .AddUserProperty("os_system_type", DeviceInfo.Is64BitOS ? "64-bit" : "32-bit")
            .AddUserProperty("manufacturer", DeviceInfo.Manufacturer)
            .AddUserProperty("model", DeviceInfo.Model)
            .AddUserProperty("device_form", DeviceInfo.Form)
            .AddUserProperty("screen_resolution", $"{DeviceInfo.ScreenWidth}x{DeviceInfo.ScreenHeight}");

        return builder.Build();
    }

    [System.Diagnostics.Conditional("DEBUG")]
    private static void AssertInsideProcessQueue()
    {
        System.Diagnostics.Debug.Assert(insideProcessQueue.Value, "This method must be called from ProcessQueueAsync.");
    }

    private void EnqueueTrackingEvent(string name, Dictionary<string, object> parameters, long timestampMicros)
    {
        eventsChannel.Writer.TryWrite(
            QueuedEvent.ForTrackingEvent(name, parameters, timestampMicros));
    }

    private void EnqueuePause()
    {
        eventsChannel.Writer.TryWrite(QueuedEvent.ForPause());
    }

    private void EnqueueResume()
    {
        eventsChannel.Writer.TryWrite(QueuedEvent.ForResume());
    }

    private void GoogleAnalyticsConfig_Changed(object sender, EventArgs e)
    {
        // May run on any thread; the worker picks the flag up at its next wake-up rather than
        // right away.
        Interlocked.Exchange(ref configDirty, 1);
    }

    private string InitCountry()
    {
        // Blocks the worker thread until the provider's task completes, on the first factory build
        // only.
        return countryCodeProvider.Provide().Result;
    }

    /// <summary>
    /// Reuses an id already stored in the install registry. An absent or blank value is replaced by
    /// a new GUID, which is written back for later runs.
    /// </summary>
    private string InitClientId()
    {
        // read already generated client id from platform specific global registry
        if (!installDataRegistries.TryReadInstallerAnalyticsId(out var clientId) || string.IsNullOrWhiteSpace(clientId))
        {
            // first app => no client id => generate a new one
            clientId = Guid.NewGuid().ToString();
            if (!installDataRegistries.WriteInstallerAnalyticsId(clientId))
            {
                // The new id is still returned and cached for this instance even if it was not
                // saved, so a later start may generate a different one.
                logger.LogError("GA4Analytics: Could not write auto-generated analytics id!");
            }
        }

        return clientId;
    }

    private string InitLanguage()
    {
        // For example, a UI culture of "en-US" gives "en-us".
        return System.Globalization.CultureInfo.CurrentUICulture.Name.ToLower();
    }
}

class DefaultAppExtensionEvents
{
    public const string default_apps = "default_apps";
}
