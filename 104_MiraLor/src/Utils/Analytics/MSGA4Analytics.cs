/*
 * Queues analytics events and sends them to GA4 on a background loop. Init stores the
 * collaborators, reads the GA4 configuration, builds a TransportConfig and starts StartSending,
 * which drains an unbounded channel one message at a time. TrackEvent builds each Event on the
 * caller's thread and queues it with the current TransportConfig, and the pause and resume calls
 * queue activation messages into the same channel, so both kinds keep their order. The page-view
 * methods keep an in-memory stack of open pages and a map of remembered tabs on the dispatcher
 * thread, and send page_view events with referrers. User-level properties go into a request
 * factory that is built on the first send and rebuilt when the configuration changes, and Shutdown
 * completes the channel before disposing the service.
 */
using System.Diagnostics.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;
using System.Threading.Channels;
using System.Windows.Threading;
using System.Windows;
using CommonServiceLocator;
using QuareFen;
using QuareFen.Cloud;
using QuareFen.Core;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Logging;
using QuareFen.Utils;
using MiraLor.TagManager.Providers.GoogleAnalytics;
using MiraLor.TagManager.Providers.ABTests;
using MiraLor.ABTests;
using MiraLor.AppMode;
using QuareFen.Configuration;
using QuareFen.Configuration.Installer;
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.Data;
using QuareFen.Windows;
using QuareFen.Windows.Network;
using MiraLor.Cloud;
using MiraLor.Dialogs;
using MiraLor.DialogServices.Parameters;
using Newtonsoft.Json;
using Event = QuareFen.GA4Analytics2.Event;
using EventRequest = QuareFen.GA4Analytics2.EventRequest;
using AnalyticsService = QuareFen.GA4Analytics2.AnalyticsService;
using TransportConfig = QuareFen.GA4Analytics2.TransportConfig;
using Dictionary = System.Collections.Generic.Dictionary<string, object>;

namespace MiraLor.Utils.Analytics
{
    [SuppressMessage("Usage", "SS0002:Non-concurrent collections used in concurrent context", Justification = "Not used in concurrent context.")]
    public static partial class MSGA4Analytics
    {
        /// <summary>
        /// A channel message is either an event with the transport config captured when it was
        /// tracked, or an activation flag; StartSending tests IsActive first, so a non-null
        /// IsActive marks an activation message.
        /// </summary>
        readonly struct OuterMessage(Event? evt, TransportConfig? config, bool? isActive)
        {
            public Event? Event { get; } = evt;

            public TransportConfig? Config { get; } = config;

            public bool? IsActive { get; } = isActive;

            /// <summary>
            /// IsActive stays null, so the sending loop treats this message as an event.
            /// </summary>
            public static OuterMessage ForEvent(Event evt, TransportConfig config)
            {
                return new OuterMessage(evt, config, null);
            }

            /// <summary>
            /// Carries no event or config, only the pause or resume flag.
            /// </summary>
            public static OuterMessage ForActivation(bool isActive)
            {
                return new OuterMessage(null, null, isActive);
            }
        }

        #region const

        public const string PDF_READER_GENERALDIALOGUE_REFERRER = "PDF_Reader_GeneralDialogue";
        public const string PDF_READER_PREMIUMDIALOGUE_REFERRER = "PDF_Reader_PremiumDialogue";
        public const string PDF_READER_BANNER_REFERRER = "PDF_Reader_Banner";

        public const string LABEL_PDF_EXTRA_BANNER = "PDF Extra banner";
        public const string LABEL_EDIT_PDF_BUTTON = "Edit PDF button";
        public const string LABEL_GENERAL_PDF_EXTRA_DIALOG = "General PDF Extra dialog";
        public const string LABEL_CURRENT_PREMIUM_PDF_EXTRA_DIALOG = "Current Premium OS users dialog ";


        public const string CLICKED_BY_Toolbar_button = "Toolbar Button";
        public const string CLICKED_BY_Automatic = "Automatic";
        public const string CLICKED_BY_WelcomeDialog = "WelcomeDialog";
        public const string CLICKED_BY_Print = "Print";
        public const string CLICKED_BY_GoPremiumExpired = "GoPremiumExpired";
        public const string CLICKED_BY_FileMenuAccount = "Account";
        public const string CLICKED_BY_FileMenuUpgrade = "File Menu";
        public const string CLICKED_BY_FileMenuAbout = "About";
        public const string CLICKED_BY_TitleBar = "TitleBar";
        public const string CLICKED_BY_AppStart = "App Start";
        public const string CLICKED_BY_ExportPDFToWord = "ExportPDFToWord";
        public const string CLICKED_BY_ExportPDFToExcel = "ExportPDFToExcel";
        public const string CLICKED_BY_ExportPDFToEPub = "ExportPDFToEPub";
        public const string CLICKED_BY_ExportPDFToWordOneOff = "ExportPDFToWordOneOff";
        public const string CLICKED_BY_ExportPDFToExcelOneOff = "ExportPDFToExcelOneOff";
        public const string CLICKED_BY_ExportPDFToEPubOneOff = "ExportPDFToEPubOneOff";
        public const string CLICKED_BY_FileMenu = "FileMenu";
        public const string CLICKED_BY_ManageAccount = "ManageAccount";
        public const string CLICKED_BY_RemoveWatermark = "RemoveWatermark";
        public const string CLICKED_BY_EditPDFDocument = "EditPDFDocument";
        public const string CLICKED_BY_GoPremiumDialog = "GoPremiumDialog";
        public const string CLICKED_BY_InsertOnlinePicture = "InsertOnlinePicture";
        public const string CLICKED_BY_EvdeRelMandatoryKeySubscriptionDialog = "EvdeRelMandatoryKeySubscriptionDialog";
        public const string CLICKED_BY_EvdeRelMandatoryLogin = "EvdeRelMandatoryLogin";
        public const string CLICKED_BY_ProtectDocument = "ProtectDocument";
        public const string CLICKED_BY_TrackChanges = "TrackChanges";
        public const string CLICKED_BY_ChangeTheme = "ChangeTheme";
        public const string CLICKED_BY_PaintFormater = "PaintFormater";
        public const string CLICKED_BY_MSDrive = "MSDrive";

        public const string CLICKED_BY_ActivateWithKeyDialog = "ActivateWithKeyDialog";

        public const string CLICKED_BY_EDITPDFBUTTON = "EditPdfButton";
        public const string CLICKED_BY_CREATEWITHPDFEXTRABUTTON = "CreateWithPdfExtraButton";
        public const string CLICKED_BY_PDF_EXTRA_BANNER = "PdfExtraBanner";
        public const string CLICKED_BY_AUTO_ACTIVATION = "AutoActivation";
        public const string CLICKED_BY_AGITATION_BAR = "AgitationBar";
        public const string CLICKED_BY_MULTIPLE_PLANS_DIALOG = "MultiplePlansDialog";
        public const string CLICKED_BY_WELCOME_SCREEN = "WelcomeScreen";
        public const string CLICKED_BY_EXTEND_PREMIUM_DIALOG = "ExtendPremiumDialog";

        public const string CLICKED_BY_SyncIssues = "SyncIssues";
        public const string CLICKED_BY_Startup = "Startup"; // dialog appeared on application start
        public const string CLICKED_BY_Status_bar = "Status bar";
        public const string CLICKED_BY_Options = "Options";
        public const string CLICKED_BY_FileMenuHome = "FileMenuHome";
        public const string CLICKED_BY_CUSTOM_PROMO_NOTIFICATION = "Custom promo notification";
        public const string CLICKED_BY_BLOCKING_PARTNER_DIALOG = "Blocking Partner Dialog";

        /// <summary>
        /// Format strings for dialog type names, where callers fill the numbered placeholders; the
        /// two winback formats take two values, as their own comments state.
        /// </summary>
        public const string DIALOG_TYPE_FORMAT_PREMIUM_FEATURE = "Premium Feature.{0}";
        public const string DIALOG_TYPE_FORMAT_TIP_OF_THE_DAY = "Tip of the Day.{0}";
        public const string DIALOG_TYPE_FORMAT_GO_PREMIUM = "Go Premium.{0}";
        public const string DIALOG_TYPE_FORMAT_GO_PREMIUM_TRIAL = "Go Premium Trial.{0}";
        public const string DIALOG_TYPE_FORMAT_MULTIPLE_PLANS = "MultiplePlansDialog.{0}";
        public const string DIALOG_TYPE_FORMAT_WINBACK = "WinbackDialog.{0}.{1}"; // {0} ab test group, {1} time frame
        public const string BANDEROL_TYPE_FORMAT_WINBACK = "WinbackBanderol.{0}.{1}"; // {0} ab test group, {1} time frame
        public const string DIALOG_TYPE_FORMAT_CROSS_OFFER_DIALOG = "CrossOfferDialog.{0}"; // {0} ab test group
        public const string DIALOG_TYPE_FORMAT_PERSONAL_PROMO = "Personal Promo.{0}";
        public const string CLICKED_BY_Monetization_Card = "Homecard";

        public const string LABEL_WINBACK = "Winback";
        public const string LABEL_FREE_TRIAL = "FreeTrial";
        public const string LABEL_NO_TRIAL = "NoTrial";

        public const string LONG_TERM_FREE_USER_OFFER = "ltf_offer";

        public const string ACTION_MAIN_WINDOW_INITIALIZED = "MainWindowInitialized";
        public const string ACTION_MAIN_WINDOW_CREATING = "MainWindowCreating";
        public const string ACTION_MAIN_WINDOW_OPENED = "MainWindowOpened";
        public const string CATEGORY_TIME_MEASUREMENT = "Time measurement";

        public const string CLICKED_BY_PremiumFeaturesDialog = "PremiumFeaturesDialog";
        public const string CLICKED_BY_TrialStartDialog = "TrialStartDialog";
        public const string CLICKED_BY_TrialBanderol = "Banderol";
        public const string CLICKED_BY_ViewModeBanderol = "ViewModeBanderol";

        public const string CLICKED_BY_TrialDialog = "TrialDialog";

        #endregion

        #region object

        /// <summary>
        /// Each Lazy runs its Init method on first use, which happens while building the request
        /// factory or an event, so it needs the collaborators stored by Init; after that the value
        /// stays cached.
        /// </summary>
        private static readonly Lazy<string> LazyLanguage = new(InitLanguage);

        private static readonly Lazy<string> LazyCountry = new(InitCountry);

        private static readonly Lazy<DeviceInfo2> LazyDeviceInfo = new(InitDeviceInfo);

        private static readonly Lazy<string> LazyAppId = new(InitAppId);

        private static readonly Lazy<string> LazyDownloadWebSite = new(InitDownloadWebSite);

        private static readonly Lazy<string> LazyDownloadPagePath = new(InitDownloadPagePath);

        /// <summary>
        /// Stack of open pages, with the current page on top; each entry holds "page_location" and,
        /// when given, "page_title". Lazy's parameterless constructor creates an empty stack on
        /// first access.
        /// </summary>
        private static readonly Lazy<Stack<Dictionary<string, string>>> OpenPages = new();

        /// <summary>
        /// Tabs remembered for pages that are not on top, keyed by the location without its tab;
        /// PopPageView applies a tab once and then removes it.
        /// </summary>
        private static readonly Lazy<Dictionary<string, string>> OpenPagesSelectedTabs = new();

        /// <summary>
        /// Not readonly so ForceUpdateClientId can replace it; the new id is read only the next
        /// time BuildRequestFactory runs.
        /// </summary>
        private static Lazy<string> LazyClientId = new(InitClientId);

        /// <summary>
        /// Lets PauseTracking send its engagement event only on the change from active to paused,
        /// not on repeated pauses.
        /// </summary>
        private static bool trackingActive = true;

        /// <summary>
        /// Unbounded, so TryWrite succeeds without waiting until the writer is completed in
        /// Shutdown; after that, writes return false and the message is dropped. StartSending is
        /// the reader.
        /// </summary>
        private static readonly Channel<OuterMessage> eventsChannel = Channel.CreateUnbounded<OuterMessage>();

        #endregion

        #region variables

        /// <summary>
        /// Set by Init; when false, Init stops right away and TrackEvent does nothing.
        /// </summary>
        private static bool enabled;
        private static string? referrer;
        private static IABTestGroup? abTestGroupConfig;
        private static string? abTestGroup;
        private static DimensionChannel? dimensionChannel;
        /// <summary>
        /// A delegate called for each event, so the module parameter reflects the moment of
        /// tracking.
        /// </summary>
        private static Func<string>? module;
        private static string? daysSinceFirstStartup;

        private static IApplicationMode? applicationMode;

        private static IGoogleAnalyticsConfig? googleAnalyticsConfig;

        private static IBrivoViaService? brivoViaService;

        private static IDeviceInfoLoader? deviceInfoLoader;

        private static OfficeSuite.TagManager.GoogleAnalytics.GoogleAnalyticsConfiguration? ga4Config;

        private static MiraLor.AutoUpdate.IUpdateChannel? updateChannel;

        private static IInstallDataRegistries? installDataRegistries;

        private static AnalyticsService? ga4Analytics;

        private static NetworkMonitor? networkMonitor;

        /// <summary>
        /// Built on the worker at the first send and rebuilt when the configuration changes; its
        /// user properties are fixed when it is built.
        /// </summary>
        private static EventRequest.Factory? requestFactory;

        /// <summary>
        /// Null until Init builds it; TrackEvent drops events while it is null.
        /// </summary>
        private static TransportConfig? transportConfig;

        /// <summary>
        /// The running StartSending loop, which Shutdown waits on.
        /// </summary>
        private static Task? sendingTask;

        #endregion

        #region properties

        public static string? Module => module?.Invoke();

        private static DeviceInfo2 DeviceInfo => LazyDeviceInfo.Value;

        /// <summary>
        /// Needs brivoViaService set by Init, which the null-forgiving operator assumes.
        /// </summary>
        private static string AccountId => brivoViaService!.User.Account;

        private static MiraLor.BrivoVia.AppInfo.IAppInfo AppInfo => ServiceLocator.Current.GetInstance<MiraLor.BrivoVia.AppInfo.IAppInfo>();

        /// <summary>
        /// True only on the WPF dispatcher thread; with no Application the main id is null, and an
        /// int compared with a null int? is false.
        /// </summary>
        private static bool CurrentThreadOK
        {
            get
            {
                var currentThreadId = Environment.CurrentManagedThreadId;

                var mainThreadId = Application.Current?.Dispatcher.Thread.ManagedThreadId;

                return currentThreadId == mainThreadId;
            }
        }

        /// <summary>
        /// Falls back to an empty string when no GA4 configuration was loaded, and ApiSecret does
        /// the same.
        /// </summary>
        private static string? MeasurementID => ga4Config?.MeasurementID ?? string.Empty;

        private static string? ApiSecret => ga4Config?.ApiSecret ?? string.Empty;

        #endregion

        #region methods

        /// <summary>
        /// Fields are stored before the Changed subscription and before the TransportConfig is
        /// built, because the handler and the MeasurementID/ApiSecret properties read them.
        /// </summary>
        public static void Init(bool enabledValue, ILogger logger,
                IGoogleAnalyticsConfig googleAnalyticsConfig_, string? referrer_, IABTestGroup abTestGroup_,
                DimensionChannel channel_, Func<string> module_, string daysSinceFirstStartup_,
                MiraLor.AutoUpdate.IUpdateChannel? updateChannel, IInstallDataRegistries installDataRegistries,
                IApplicationMode applicationMode_, IBrivoViaService brivoViaService_, IDeviceInfoLoader deviceInfoLoader_
            )
        {
            enabled = enabledValue;
            if (!enabled)
                return;

            // record startup parameters
            referrer = referrer_;
            abTestGroupConfig = abTestGroup_;
            abTestGroup = abTestGroup_.ABTestGroup;
            dimensionChannel = channel_;
            module = module_;
            daysSinceFirstStartup = daysSinceFirstStartup_;
            applicationMode = applicationMode_;
            googleAnalyticsConfig = googleAnalyticsConfig_;
            brivoViaService = brivoViaService_;
            deviceInfoLoader = deviceInfoLoader_;
            googleAnalyticsConfig.Changed += GoogleAnalyticsConfig_Changed;

            MSGA4Analytics.updateChannel = updateChannel;
            MSGA4Analytics.installDataRegistries = installDataRegistries;
            // Must come before the TransportConfig line, since MeasurementID and ApiSecret read
            // ga4Config.
            ga4Config = googleAnalyticsConfig.GetAnalyticsConfig();

            var applicationDataDirectory = PathConstants.ApplicationDataDirectory;
            networkMonitor = new NetworkMonitor();
            ga4Analytics = new AnalyticsService(applicationDataDirectory, logger, networkMonitor);
            transportConfig = new TransportConfig(MeasurementID!, ApiSecret!, AppConfiguration.GA4DebugView);

            // The loop awaits the empty channel, so the call returns to Init almost at once and
            // the task keeps running in the background.
            sendingTask = StartSending();
        }

        /// <summary>
        /// Handles messages strictly in write order and awaits each send before reading the next.
        /// The loop ends once the channel is completed and drained.
        /// </summary>
        private static async Task StartSending()
        {
            await foreach (OuterMessage message in eventsChannel.Reader.ReadAllAsync())
            {
                if (message.IsActive is { })
                {
                    if (message.IsActive.Value)
                        ga4Analytics?.ResumeTracking();
                    else
                        ga4Analytics?.PauseTracking();
                }
                else if (message.Event is not null)
                {
                    try
                    {
                        // Sending runs on a pool thread, and the first factory build can block
                        // there on the country lookup and registry reads.
                        await Task.Run(() =>
                        {
                            // Built only on the first event, so the lazy user properties are first
                            // evaluated here rather than during Init.
                            requestFactory ??= BuildRequestFactory();
                            ga4Analytics?.SendEvent(requestFactory.Build(message.Event), message.Config);
                        });
                    }
                    catch (Exception ex)
                    {
                        // The error is logged and the loop moves on to the next message, so one
                        // failed event does not stop sending.
                        Log.WriteError("GA4Analytics", "Could not send event: " + ex);
                    }
                }
            }
        }

        /// <summary>An event and its parameters named by enum members: each member's name is the name sent.</summary>
        public static void TrackEvent(Enum name, Dictionary<Enum, object> parameters) =>
            TrackEvent(name.ToString(), parameters?.ToDictionary(p => p.Key.ToString(), p => p.Value));

        /// <summary>
        /// Builds the event now, on the caller's thread, so values such as login state and license
        /// level reflect the time of tracking. The top page's location is attached only on the
        /// dispatcher thread, and never to page_view events, which carry their own.
        /// </summary>
        public static void TrackEvent(string name, Dictionary? parameters = null)
        {
            if (!enabled)
                return;

            string? pageLocation = null;
            if (CurrentThreadOK && name != "page_view" && OpenPages.Value.Count > 0)
                pageLocation = OpenPages.Value.Peek()["page_location"];

            bool debugMode = AppConfiguration.GA4DebugView;

            var e = CreateEvent(name, parameters, pageLocation, debugMode);
            // The config is captured into the message, so a later configuration change does not
            // affect events that are already queued.
            var config = transportConfig;
            if (config is null) return;

            eventsChannel.Writer.TryWrite(OuterMessage.ForEvent(e, config));
        }

        /// <summary>
        /// Throws for a null or empty location. If the location equals the current top page, it
        /// sends no event and pushes nothing. Otherwise the old top page becomes page_referrer, the
        /// event is sent, and then the new page is pushed.
        /// </summary>
        public static void PushPageView(string location, string? title = null)
        {
            ArgumentException.ThrowIfNullOrEmpty(location);

            location = CreateLocationUri(location);

            var parameters = new Dictionary { ["page_location"] = location };
            if (title != null)
                parameters["page_title"] = title;            

            if (OpenPages.Value.Count > 0)
            {
                var page = OpenPages.Value.Peek();

                if (page["page_location"] == location)
                    return; // Pushing the same page on top, ignore the call.

                parameters["page_referrer"] = page["page_location"];
            }

            TrackEvent("page_view", parameters);

            // The stack entry keeps only the location and title; the referrer belongs to this one
            // event.
            var pageForStack = new Dictionary<string, string>
            {
                ["page_location"] = location
            };

            if (title != null)
                pageForStack["page_title"] = title;

            OpenPages.Value.Push(pageForStack);
        }

        /// <summary>
        /// Removes the top page. If another page is now exposed, it sends page_view again for that
        /// page with the popped page as referrer. An empty stack does nothing.
        /// </summary>
        public static void PopPageView()
        {
            if (OpenPages.Value.Count > 0)
            {
                string popedPageLocationUri = OpenPages.Value.Pop()["page_location"];
    
                if (OpenPages.Value.Count > 0)
                {
                    var page = OpenPages.Value.Peek();

                    var parameters = new Dictionary { ["page_referrer"] = popedPageLocationUri };

                    // Copies every key of the exposed entry, meaning its location and any title,
                    // into the event.
                    foreach (string key in page.Keys)
                    {
                        if (key == "page_location")
                        {
                            string locationUriWithoutTab = GetLocationUriWithoutTab(page[key]);

                            if (OpenPagesSelectedTabs.Value.TryGetValue(locationUriWithoutTab, out var tab))
                            {
                                page[key] = locationUriWithoutTab + "/" + tab;
                                OpenPagesSelectedTabs.Value.Remove(locationUriWithoutTab);
                            }
                        }

                        parameters[key] = page[key];
                    }

                    TrackEvent("page_view", parameters);
                }
            }
        }

        /// <summary>
        /// With an empty stack, it pushes the page and sends the event with no referrer. If the top
        /// already is this location and tab, it does nothing. If the top is another location, it
        /// only remembers the tab. If the top is the same location, with another tab or none, that
        /// entry is replaced.
        /// </summary>
        public static void SetPageViewTab(string location, string tab, string? title = null)
        {
            string locationUri = CreateLocationUri(location + "/" + tab);

            var parameters = new Dictionary { ["page_location"] = locationUri };
            if (title != null)
                parameters["page_title"] = title;
            
            if (OpenPages.Value.Count > 0)
            {
                var lastPage = OpenPages.Value.Peek();
                if (locationUri == lastPage["page_location"])
                    return; // Same page and tab as the top one.

                var locationWithoutTab = CreateLocationUri(location);

                if (locationWithoutTab != GetLocationUriWithoutTab(lastPage["page_location"]))
                {
                    // The last page was a different location. Only remember the tab.
                    OpenPagesSelectedTabs.Value[locationWithoutTab] = tab;
                    return;
                }

                // Same location, different tab. Pop the old tab because the new one replaces it.
                OpenPages.Value.Pop();
                parameters["page_referrer"] = lastPage["page_location"];
            }

            var page = new Dictionary<string, string> { ["page_location"] = locationUri };
            if (title != null)
                page["page_title"] = title;

            OpenPages.Value.Push(page);

            TrackEvent("page_view", parameters);
        }

        #region parameters

        /// <summary>
        /// Referrer is a user property built into the request factory, so a new value appears in
        /// events only after the factory is rebuilt.
        /// </summary>
        public static void SetReferrer(string? newReferrer)
        {
            referrer = newReferrer;
        }

        /// <summary>
        /// Replaces the Lazy so the id is read again from the install data, or generated, the next
        /// time the factory is built.
        /// </summary>
        public static void ForceUpdateClientId()
        {
            LazyClientId = new Lazy<string>(InitClientId);
        }

        #endregion

        #endregion

        #region Uri helpers

        public static string CreateLocationUri(string location)
        {
            // https://app/file_menu
            return new Uri(new Uri(BaseUri), location).ToString();
        }

        private const string BaseUri = "https://app/";

        private static string GetLocationUriWithoutTab(string locationUri)
        {
            int idx = locationUri.IndexOf('/', BaseUri.Length);
            return idx < 0 ? locationUri : locationUri.Substring(0, idx);
        }
        #endregion

        #region dynamic properties

        /// <summary>
        /// Blocks on the asynchronous Provide call until it finishes; Lazy caches the result.
        /// </summary>
        private static string InitCountry()
        {
            return new CountryCodeProvider(brivoViaService!.Api, installDataRegistries!)
                .Provide()
                .Result;
        }

        private static DeviceInfo2 InitDeviceInfo()
        {
            return deviceInfoLoader!.Load();
        }

        /// <summary>
        /// Reuses the analytics id stored in the install data. If none is stored or it is blank, it
        /// generates a GUID and tries to store it; a failed write is only logged and the new id is
        /// still used for this run.
        /// </summary>
        private static string InitClientId()
        {
            if (!installDataRegistries!.TryReadInstallerAnalyticsId(out string? id) || string.IsNullOrWhiteSpace(id))
            {
                // Did not generate analytics id before. Do it now.
                id = Guid.NewGuid().ToString();

                if (!installDataRegistries.WriteInstallerAnalyticsId(id))
                {
                    Log.WriteError("GA4Analytics", "Could not write auto-generated analytics id!");
                }
            }

            return id;
        }

        /// <summary>
        /// For example, a UI culture of "en-US" gives "en-us".
        /// </summary>
        private static string InitLanguage()
        {
            return System.Globalization.CultureInfo.CurrentUICulture.Name.ToLower();
        }

        private static string InitAppId()
        {
            return AppInfo.AppId;
        }

        private static string InitDownloadWebSite()
        {
            return installDataRegistries!.ReadDownloadWebSite();
        }

        private static string InitDownloadPagePath()
        {
            return installDataRegistries!.ReadDownloadPagePath();
        }

        #endregion

        /// <summary>
        /// Reads the client id, the account and the lazy user properties once and fixes them into
        /// the factory, so storage tier, referrer and device data keep these values until the next
        /// rebuild.
        /// </summary>
        private static EventRequest.Factory BuildRequestFactory()
        {
            var builder = new EventRequest.Factory.FactoryBuilder();

            builder
                .SetClientId(LazyClientId.Value)
                .SetUserId(AccountId)

                .AddUserProperty("country", LazyCountry.Value)
                .AddUserProperty("language", LazyLanguage.Value)

                // Install data
                .AddUserProperty("referrer", referrer)

                // Storage
                .AddUserProperty("storage_tier", applicationMode?.Purchase?.StorageTier.ToString())
                .AddUserProperty("storage_size", applicationMode?.Purchase?.StorageSize.ToString())

                // OS
                .AddUserProperty("os", DeviceInfo.OS)
                .AddUserProperty("os_version", DeviceInfo.WindowsVersion)
                .AddUserProperty("os_system_type", DeviceInfo.Is64BitOS ? "64-bit" : "32-bit")
                .AddUserProperty("manufacturer", DeviceInfo.Manufacturer)
                .AddUserProperty("model", DeviceInfo.Model)
                .AddUserProperty("device_form", DeviceInfo.Form)
                .AddUserProperty("screen_resolution", $"{DeviceInfo.ScreenWidth}x{DeviceInfo.ScreenHeight}");

            return builder.Build();
        }

        /// <summary>
        /// Sets the caller's parameters first and then the common ones that every event carries.
        /// page_location and debug_mode are added only when they apply.
        /// </summary>
        private static Event CreateEvent(string name, Dictionary? parameters, string? pageLocation, bool debugMode)
        {
            var builder = new Event.Builder(name);

            if (parameters is not null)
                foreach (var pair in parameters)
                    builder.SetParameter(pair.Key, pair.Value);

            builder
                .SetParameter("module", Module)
                .SetParameter("device_id", MsDeviceId.GetDeviceId())
                .SetParameter("days_after_first_open", daysSinceFirstStartup)
                .SetParameter("ab_test_group", abTestGroup)
                .SetParameter("channel", dimensionChannel?.Get())
                .SetParameter("logged_in", brivoViaService?.User?.IsLogged ?? false ? "yes" : "no")
                .SetParameter("app_version", ApplicationVersion.GetCurrentApplicationVersion().ToString())
                .SetParameter("application_id", LazyAppId.Value)
                .SetParameter("updateChannel", updateChannel?.GetUpdateChannel().ToString())
                .SetParameter("deployment_type", DeploymentTypeDetector.DeploymentType.ToString())
                .SetParameter("download_web_site", LazyDownloadWebSite.Value)
                .SetParameter("download_page_path", LazyDownloadPagePath.Value)
                .SetParameter("installation_source", DeviceInfo.InstallationSource);

            // The trial check comes first, so a trial user reports "premium_trial" even when
            // IsPremium is also true.
            if (brivoViaService is not null)
            {
                builder.SetParameter(
                    "license_level",
                    applicationMode?.InTrial == true ? "premium_trial" :
                    applicationMode?.IsPremium == true ? "premium" :
                    "free");
            }

            if (pageLocation != null)
                builder.SetParameter("page_location", pageLocation);

            if (debugMode)
                builder.SetParameter("debug_mode", 1);

            return builder.Build();
        }

        /// <summary>
        /// Runs on the dispatcher. It reloads the GA4 config and the A/B group, then builds a new
        /// TransportConfig and request factory; events queued earlier keep the config captured when
        /// they were tracked.
        /// </summary>
        private static void GoogleAnalyticsConfig_Changed(object? sender, EventArgs e)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                ga4Config = googleAnalyticsConfig?.GetAnalyticsConfig();
                abTestGroup = abTestGroupConfig?.ABTestGroup;
                transportConfig = new TransportConfig(MeasurementID!, ApiSecret!, AppConfiguration.GA4DebugView);
                requestFactory = BuildRequestFactory();
            });
        }

        /// <summary>
        /// Completes the writer so the loop ends once the queue is drained, then waits at most
        /// three seconds and ignores any error from the wait. Only after that are the service and
        /// network monitor disposed.
        /// </summary>
        public static void Shutdown()
        {
            eventsChannel.Writer.TryComplete();

            try
            {
                sendingTask?.Wait(TimeSpan.FromSeconds(3));
            }
            catch (Exception)
            { /* intentionally ignored */ }

            ga4Analytics?.Dispose();
            ga4Analytics = null;

            networkMonitor?.Dispose();
            networkMonitor = null;
        }

        /// <summary>
        /// Sets the flag first, so the next PauseTracking sends its engagement event, and queues a
        /// resume message in order with the pending events.
        /// </summary>
        public static void ResumeTracking()
        {
            trackingActive = true;
            eventsChannel.Writer.TryWrite(OuterMessage.ForActivation(true));
        }

        /// <summary>
        /// The engagement event is queued before the pause message, so the sending loop reaches
        /// that event before it pauses tracking.
        /// </summary>
        public static void PauseTracking()
        {
            if (trackingActive)
            {
                trackingActive = false;
                TrackEvent("cust_user_engagement");
            }

            eventsChannel.Writer.TryWrite(OuterMessage.ForActivation(false));
        }
    }
}
