using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using OfficeSuite.Organizer.Configuration;
using QuareFen.Logging;
using QuareFen.Wpf.Themes;

namespace MiraLor
{
    /// <summary>
    /// The program's switches from the appSettings of its configuration file, read through the
    /// suite's <see cref="AppConfig"/>; a missing or unparsable entry gives the default.
    /// </summary>
    public static class AppConfiguration
    {
        private static readonly IAppConfig config = new AppConfig();

        /// <summary>
        /// When off, no dialog opens by itself (the research invite, rating and consent prompts).
        /// </summary>
        public static bool AutoDialogsEnabled => config.Get(new AppConfigKey<bool> { Key = nameof(AutoDialogsEnabled), DefaultValue = true });

        /// <summary>
        /// When off, the queued callouts (the pending popups) are never switched on.
        /// </summary>
        public static bool CalloutsEnabled => config.Get(new AppConfigKey<bool> { Key = nameof(CalloutsEnabled), DefaultValue = true });

        /// <summary>
        /// The kind of build (production, test, experimental, nightly); also the telemetry environment.
        /// </summary>
        public static BuildType BuildType => config.GetEnum(new AppConfigKey<BuildType> { Key = nameof(BuildType), DefaultValue = BuildType.Production });

        /// <summary>
        /// A production build: its analytics go to the production projects.
        /// </summary>
        public static bool IsProductionEnvironment => BuildType == BuildType.Production;

        /// <summary>
        /// When on, the window content is drawn in software whatever the video card.
        /// </summary>
        public static bool DisableAutoHardwareAcceleration => config.Get(new AppConfigKey<bool> { Key = nameof(DisableAutoHardwareAcceleration), DefaultValue = false });

        /// <summary>
        /// Minutes an upload session of the synchroniser stays open on the drive.
        /// </summary>
        public static int TelreZoUploadSessionExpires => config.Get(new AppConfigKey<int> { Key = nameof(TelreZoUploadSessionExpires), DefaultValue = 60 });

        /// <summary>
        /// Minutes that an update may wait for its silent install before the updater asks the user to install it.
        /// </summary>
        public static int SwithToManualUpdateInMinutes => config.Get(new AppConfigKey<int> { Key = nameof(SwithToManualUpdateInMinutes), DefaultValue = 7 * 24 * 60 });

        /// <summary>
        /// Seconds from finding a silent update to installing it; none set (0) waits a random one to five minutes.
        /// </summary>
        public static int AutomaticUpdateScheduleAfterSeconds => config.Get(new AppConfigKey<int> { Key = nameof(AutomaticUpdateScheduleAfterSeconds), DefaultValue = 0 });

        /// <summary>
        /// The Firebase sender whose push messages the synchroniser registers for.
        /// </summary>
        public static string FcmSenderId => config.Get(new AppConfigKey<string> { Key = nameof(FcmSenderId), DefaultValue = null });

        /// <summary>
        /// The Firebase web app that the updater registers for push messages with; each part is empty when not set.
        /// </summary>
        public static FirebaseWebAppConfig FirebaseWebAppConfig => new(
            config.Get(new AppConfigKey<string> { Key = "FirebaseApiKey", DefaultValue = string.Empty }) ?? string.Empty,
            config.Get(new AppConfigKey<string> { Key = "FirebaseAppId", DefaultValue = string.Empty }) ?? string.Empty,
            config.Get(new AppConfigKey<string> { Key = "FirebaseProjectId", DefaultValue = string.Empty }) ?? string.Empty,
            config.Get(new AppConfigKey<string> { Key = "FirebaseMessagingSenderId", DefaultValue = string.Empty }) ?? string.Empty);

        /// <summary>
        /// The web push application server key that the updater subscribes with; none is set by default.
        /// </summary>
        public static string ApplicationServerKey => config.Get(new AppConfigKey<string> { Key = nameof(ApplicationServerKey), DefaultValue = null });

        /// <summary>
        /// Seconds from an unfinished purchase to the updater's reminder of it; ten minutes by default.
        /// </summary>
        public static int PurchaseNotificationDelayInSeconds => config.Get(new AppConfigKey<int> { Key = nameof(PurchaseNotificationDelayInSeconds), DefaultValue = 10 * 60 });

        /// <summary>
        /// The PubNub subscribe key that the synchroniser listens for push messages with; none is set by default.
        /// </summary>
        public static string PubNubSubscriberKey => config.Get(new AppConfigKey<string> { Key = nameof(PubNubSubscriberKey), DefaultValue = null });

        /// <summary>
        /// The Microsoft Store's id of the suite's one-off (lifetime) product; none is set by default.
        /// </summary>
        public static string OfficeSuiteOneOffStoreProductId => config.Get(new AppConfigKey<string> { Key = nameof(OfficeSuiteOneOffStoreProductId), DefaultValue = null });

        /// <summary>
        /// The Microsoft Store's id of the PDF editor's one-off (lifetime) product; none is set by default.
        /// </summary>
        public static string PdfExtraOneOffStoreProductId => config.Get(new AppConfigKey<string> { Key = nameof(PdfExtraOneOffStoreProductId), DefaultValue = null });

        /// <summary>
        /// The referral service's sandbox product (its id and secret); when both are set, referrals use the sandbox
        /// instead of the account service's credentials. None by default.
        /// </summary>
        public static Referral.Cello.CelloSandboxConfiguration CelloSandbox => new(
            config.Get(new AppConfigKey<string> { Key = "CelloSandboxProductId", DefaultValue = string.Empty }),
            config.Get(new AppConfigKey<string> { Key = "CelloSandboxProductSecret", DefaultValue = string.Empty }));

        /// <summary>
        /// Minutes that must pass after a tip of the day before the next one shows; a day by default.
        /// </summary>
        public static int TipOfTheDayDialogDelayInMinutes => config.Get(new AppConfigKey<int> { Key = nameof(TipOfTheDayDialogDelayInMinutes), DefaultValue = 24 * 60 });

        /// <summary>
        /// Handed to the tag manager providers' view mode lookup; off by default.
        /// </summary>
        public static bool EnableViewModeInDebug => config.Get(new AppConfigKey<bool> { Key = nameof(EnableViewModeInDebug), DefaultValue = false });

        /// <summary>
        /// The Microsoft Store's ids of the suite's subscriptions, written as "id;id"; none by default.
        /// </summary>
        public static IEnumerable<string> SupportedOfficeSuiteSubscriptionIds =>
            (config.Get(new AppConfigKey<string> { Key = nameof(SupportedOfficeSuiteSubscriptionIds), DefaultValue = string.Empty }) ?? string.Empty)
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

        /// <summary>
        /// The Microsoft Store's ids of the PDF editor's subscriptions, written as "id;id"; none by default.
        /// </summary>
        public static IEnumerable<string> SupportedPdfExtraSubscriptionIds =>
            (config.Get(new AppConfigKey<string> { Key = nameof(SupportedPdfExtraSubscriptionIds), DefaultValue = string.Empty }) ?? string.Empty)
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

        /// <summary>
        /// The tag of the advertising network's conversion tracking (UET); none is set by default.
        /// </summary>
        public static string UetTagId => config.Get(new AppConfigKey<string> { Key = nameof(UetTagId), DefaultValue = null });

        /// <summary>
        /// How far the programs' windows expose themselves to UI automation; Disabled by default.
        /// </summary>
        public static QuareFen.Wpf.Enums.AutomationMode AutomationMode => config.GetEnum(new AppConfigKey<QuareFen.Wpf.Enums.AutomationMode> { Key = nameof(AutomationMode), DefaultValue = QuareFen.Wpf.Enums.AutomationMode.Disabled });

        /// <summary>
        /// On for the automated UI tests: the programs show their windows at once and let the tests reach their dialogs.
        /// </summary>
        public static bool AutomationTestModeEnabled => config.Get(new AppConfigKey<bool> { Key = nameof(AutomationTestModeEnabled), DefaultValue = false });

        /// <summary>
        /// When off, the scroll bar's thumb shows no "page of pages" hint; on by default.
        /// </summary>
        public static bool ScrollPageIndicatorEnabled => config.Get(new AppConfigKey<bool> { Key = nameof(ScrollPageIndicatorEnabled), DefaultValue = true });

        /// <summary>
        /// On in test builds: the dialogs offer their test switches (e.g. the issue report's slow or failed send); off by default.
        /// </summary>
        public static bool ShowTestButtons => config.Get(new AppConfigKey<bool> { Key = nameof(ShowTestButtons), DefaultValue = false });

        /// <summary>
        /// The base address of the tag-manager configuration service; none is set by default.
        /// </summary>
        public static string TagManagerUrl => config.Get(new AppConfigKey<string> { Key = nameof(TagManagerUrl) });

        /// <summary>
        /// How long a downloaded tag manager container is kept before the server is asked for a newer one.
        /// </summary>
        public static int SyncTagManagerInMinutes => config.Get(new AppConfigKey<int> { Key = nameof(SyncTagManagerInMinutes), DefaultValue = 60 });

        /// <summary>
        /// Where telemetry is sent; none is set by default, which leaves telemetry off.
        /// </summary>
        public static string TelemetryHost => config.Get(new AppConfigKey<string> { Key = nameof(TelemetryHost), DefaultValue = null });

        /// <summary>
        /// The collaboration server that the collaboration proxy connects the documents to; none is set by default.
        /// </summary>
        public static string CollaborationServerUrl => config.Get(new AppConfigKey<string> { Key = nameof(CollaborationServerUrl) });

        /// <summary>
        /// The addresses of the servers the programs talk to: the account site, the cloud drive's web
        /// pages, the update feed, and the pricing and trial services; a test country for the prices.
        /// </summary>
        public static string OfficeSuiteAccountsLinkUrl => config.Get(new AppConfigKey<string> { Key = nameof(OfficeSuiteAccountsLinkUrl) });

        public static string QuarefenDriveLinkUrl => config.Get(new AppConfigKey<string> { Key = nameof(QuarefenDriveLinkUrl) });

        public static string UpdatesFeedUrl => config.Get(new AppConfigKey<string> { Key = nameof(UpdatesFeedUrl) });

        public static string PricingInfoServiceUrl => config.Get(new AppConfigKey<string> { Key = nameof(PricingInfoServiceUrl) });

        public static string TrialConsumptionServiceUrl => config.Get(new AppConfigKey<string> { Key = nameof(TrialConsumptionServiceUrl) });

        public static string TestMonetizationCountry => config.Get(new AppConfigKey<string> { Key = nameof(TestMonetizationCountry) });

        /// <summary>
        /// The account service's API root (e.g. https://host/api), the setting that BrivoVia's client reads too; none is set by default.
        /// </summary>
        public static string BrivoViaApiUrl => config.Get(new AppConfigKey<string> { Key = nameof(BrivoViaApiUrl) });

        /// <summary>
        /// When on, the in-app cart's address goes to the log; off by default.
        /// </summary>
        public static bool LogCartUrl => config.Get(new AppConfigKey<bool> { Key = nameof(LogCartUrl), DefaultValue = false });

        /// <summary>
        /// When on, a release build also writes the debug entries to its log.
        /// </summary>
        public static bool WriteDebugLogsInRelease => config.Get(new AppConfigKey<bool> { Key = nameof(WriteDebugLogsInRelease), DefaultValue = false });

        /// <summary>
        /// When on, the startup steps' durations go to a log of their own.
        /// </summary>
        public static bool LogTimeMeasurement => config.Get(new AppConfigKey<bool> { Key = nameof(LogTimeMeasurement), DefaultValue = false });

        /// <summary>
        /// When on, the analytics events are marked for the analytics service's debug view.
        /// </summary>
        public static bool GA4DebugView => config.Get(new AppConfigKey<bool> { Key = nameof(GA4DebugView), DefaultValue = false });

        /// <summary>
        /// When on, the program starts in <see cref="AutomationAppTheme"/> (for the automated UI tests).
        /// </summary>
        public static bool OverrideThemeOnStartup => config.Get(new AppConfigKey<bool> { Key = nameof(OverrideThemeOnStartup), DefaultValue = false });

        /// <summary>
        /// When on, a conversion may use the free consumables of the online conversion (with OCR).
        /// </summary>
        public static bool FreemiumFunctionalityIsActive => config.Get(new AppConfigKey<bool> { Key = nameof(FreemiumFunctionalityIsActive), DefaultValue = false });

        /// <summary>
        /// When on, the debug commands are offered and caught errors are also shown in a message box.
        /// </summary>
        public static bool ShowDebugCommands => config.Get(new AppConfigKey<bool> { Key = nameof(ShowDebugCommands), DefaultValue = false });

        /// <summary>
        /// The folder of the spreadsheet's test commands' checkpoints and reopened copies; none by default (they use C:\temp).
        /// </summary>
        public static string SheetsTestTempDir => config.Get(new AppConfigKey<string> { Key = nameof(SheetsTestTempDir), DefaultValue = null });

        /// <summary>
        /// When on, the spreadsheet's data checkpoints also compare how the sheets look; off by default.
        /// </summary>
        public static bool SheetsTestVisualCheck => config.Get(new AppConfigKey<bool> { Key = nameof(SheetsTestVisualCheck), DefaultValue = false });

        public static ApplicationTheme AutomationAppTheme => config.GetEnum(new AppConfigKey<ApplicationTheme> { Key = nameof(AutomationAppTheme), DefaultValue = default(ApplicationTheme) });

        /// <summary>
        /// Tags added to every telemetry event, written as "name=value;name=value"; none by default.
        /// </summary>
        public static IReadOnlyDictionary<string, string> SentryTagsFromConfig =>
            (config.Get(new AppConfigKey<string> { Key = "SentryTags", DefaultValue = string.Empty }) ?? string.Empty)
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .Where(pair => pair.Length == 2)
                .ToDictionary(pair => pair[0].Trim(), pair => pair[1].Trim());

        /// <summary>
        /// Writes every appSettings entry of the configuration file to the release log.
        /// </summary>
        public static void PrintConfigurationInLog()
        {
            foreach (string key in ConfigurationManager.AppSettings.AllKeys)
                Log.WriteRelease(nameof(AppConfiguration), $"{key} = {ConfigurationManager.AppSettings[key]}");
        }
    }
}
