/*
 * Fetches remote configuration over HTTP, one feature at a time, and turns the JSON replies into
 * typed configuration objects. Each public getter fixes a container name and, for targeted
 * lookups, a set of query parameters such as permile, start date, country, referrer, build type
 * and the running assembly's build number. Two paths share one address builder and one HTTP call:
 * a whole-container fetch deserializes the entire reply into the result type, while an item fetch
 * asks for a single item and then reads only that property from the top-level JSON object. A small
 * extension class maps rating settings between their JSON form and their runtime form, and three
 * data contracts hold the per-product settings once they are assembled.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using OfficeSuite.TagManager.Collaboration;
using OfficeSuite.TagManager.GoogleAnalytics;
using OfficeSuite.TagManager.GoPremium;
using OfficeSuite.TagManager.Mail;
using OfficeSuite.TagManager.Trial;
using OfficeSuite.TagManager.PDFExtra;
using OfficeSuite.TagManager.PDFExtra.WinBack;
using OfficeSuite.TagManager.StoreInApp;
using OfficeSuite.TagManager.PersonalPromo;
using OfficeSuite.TagManager.StartupLogin;
using OfficeSuite.TagManager.RateProduct;
using OfficeSuite.TagManager.WinBack;
using OfficeSuite.TagManager.Monetization;
using OfficeSuite.TagManager.Synchronizer;
using OfficeSuite.TagManager.ViewMode;
using System.Reflection;
using System.Threading.Tasks;
#endregion

namespace OfficeSuite.TagManager
{
    /// <summary>
    /// Maps rating settings between the shape read from the JSON reply and the shape used at run
    /// time, in both directions.
    /// </summary>
    public static class TagManagerExtensions
    {
        /// <summary>
        /// Each field is copied under a different name: MaxRateDialogDisplays becomes maxViews,
        /// MinimumNumberOfDaysSinceFirstLaunch becomes minNumberOfDaysSinceFirstLaunch,
        /// MinimumNumberOfLaunches becomes minNumberOfLaunches and IsRateDialogEnabled becomes
        /// ratingDialogEnabled. The call reads source's members directly, so a null source throws
        /// NullReferenceException.
        /// </summary>
        public static RateProductConfiguration Convert(this RateProductJsonConfig source)
        {
            return new RateProductConfiguration(
                rateDialogForcedVersion: source.RateDialogForcedVersion,
                maxViews: source.MaxRateDialogDisplays,
                minNumberOfDaysSinceFirstLaunch: source.MinimumNumberOfDaysSinceFirstLaunch,
                minNumberOfLaunches: source.MinimumNumberOfLaunches,
                ratingDialogEnabled: source.IsRateDialogEnabled);
        }
        /// <summary>
        /// Inverse of the conversion above, field for field, so converting one way and back returns
        /// the same five values; only these five values are carried across.
        /// </summary>
        public static RateProductJsonConfig Convert(this RateProductConfiguration source)
        {
            return new RateProductJsonConfig
            {
                RateDialogForcedVersion = source.RateDialogForcedVersion,
                MaxRateDialogDisplays = source.MaxViews,
                MinimumNumberOfDaysSinceFirstLaunch = source.MinNumberOfDaysSinceFirstLaunch,
                MinimumNumberOfLaunches = source.MinNumberOfLaunches,
                IsRateDialogEnabled = source.RatingDialogEnabled
            };
        }
    }
}

namespace OfficeSuite.TagManager
{
    /// <summary>
    /// Class that gets settings from TagManager
    /// </summary>
    public class TagManagerApi
    {
        #region Fields from TagManager

        /// <summary>
        /// Public so that callers can pass one of them to the personal promo getters, which take
        /// the container name as an argument rather than fixing it.
        /// </summary>
        public const string PersonalPromo1ContainerId = "PersonalPromo-Windows1-New";
        public const string PersonalPromo2ContainerId = "PersonalPromo-Windows2-New";
        public const string PersonalPromo3ContainerId = "PersonalPromo-Windows3-New";

        /// <summary>
        /// Container names sent as the value of the container query parameter; each getter below
        /// picks exactly one of them.
        /// </summary>
        private const string UwpOfficeSuiteContainerId = "OfficeSuiteConfiguration-WindowsStore";
        private const string WpfOfficeSuiteContainerId = "OfficeSuiteConfiguration-Windows";
        private const string UwpPdfExtraContainerId = "PdfExtraConfiguration-WindowsStore";
        private const string GoPremiumContainerId = "GoPremium-Windows_New";
        private const string PdfExtraGoPremiumContainerId = "PdfExtra-GoPremium-Windows";

        /// <summary>
        /// Store-build counterparts of the go premium containers, fetched whole by the UWP go
        /// premium getters.
        /// </summary>
        private const string UwpGoPremiumContainerId = "GoPremium-WindowsStore";
        private const string UwpPdfExtraGoPremiumContainerId = "PdfExtra-GoPremium-WindowsStore";

        /// <summary>
        /// Rating containers, one per store and product; each is fetched whole and deserialized
        /// into the JSON rating settings that the extension methods above convert.
        /// </summary>
        private const string MicrosoftStoreProductRatingContainerId = "RateProduct-WindowsStore";
        private const string MicrosoftStorePdfExtraProductRatingContainerId = "PdfExtraRateProduct-WindowsStore";
        
        private const string AmazonStoreProductRatingContainerId = "RateProduct-Amazon";
        private const string AmazonStorePdfExtraProductRatingContainerId = "PDFExtraRateProduct-Amazon";
        
        /// <summary>
        /// Containers for trial, monetization and synchronizer settings, each in a desktop and a
        /// store variant where both exist.
        /// </summary>
        private const string TrialContainerId = "Trial-Windows_New";
        private const string PdfExtraTrialContainerId = "PdfExtra-Trial-Windows";
        private const string WpfMonetizationContainerId = "OfficeSuite-PDFExtra-Monetization-Windows";
        private const string UwpMonetizationContainerId = "OfficeSuite-PDFExtra-Monetization-WindowsStore";
        /// <summary>
        /// Also reused by the synchronizer analytics getters, which request only the analytics item
        /// from this same container.
        /// </summary>
        private const string WpfSynchronizerConfiguration = "TelreZoConfiguration-Windows";
        private const string UwpSynchronizerConfiguration = "TelreZoConfiguration-WindowsStore";

        /// <summary>
        /// Shared by the PDFExtra win-back, PayPro, skip-premium-screen, startup login and
        /// analytics item fetches.
        /// </summary>
        private const string WpfPDFExtraConfigurationContainerId = "PdfExtraConfiguration-Windows";


        /// <summary>
        /// Item names. Each is sent as the only-items value and then used again as the key read
        /// from the reply, so the name must match the property the server returns.
        /// </summary>
        private const string WpfPDFExtraWinBackConfigurationItem = "WinBack_Configuration";
        private const string WpfPDFExtraPayProConfigurationItem = "ppg_config";
        private const string WpfPDFExtraSkipPremiumFeaturesScreenConfigurationItem = "SkipPremiumFeaturesScreen_Configuration";
        private const string UWPPDFExtraInAppsConfigurationItem = "in_apps_config";
        /// <summary>
        /// Container holding the view mode test items; the view mode fetch sends permile, country,
        /// referrer, start date and build number along with it.
        /// </summary>
        private const string ABTestContainerId = "AB_tests";
        private const string WpfViewModeConfigItem = "ViewModeSettings_WPF";
        private const string UwpViewModeConfigItem = "ViewModeSettings_UWP";
        private const string UwpOfficeSuiteMultiInAppsConfigItem = "multi_inapps_config";
        private const string WinBackConfigItem = "Win_Back_Config";
        private const string AutoSaveConfigItem = "AutoSaveConfig";
        private const string StartupLoginConfigItem = "Startup_Login_Config";

        /// <summary>
        /// The same item name is requested from several containers, so one container name per
        /// product selects which measurement settings come back.
        /// </summary>
        private const string GAMeasurementIdConfigItem = "GA_Measurement_ID_Config";
        private const string WpfMultiplePlansConfigItem = "MultiplePlans_WPF";

        private const string MailTranslationsConfigItem = "Mail_Translations_Config";

        #endregion

        #region Strings

        /// <summary>
        /// Path appended to the base address in the constructor; every request in this class starts
        /// from the resulting address.
        /// </summary>
        private const string DefaultMatchConfig = "/config/json";

        // parameter names
        private const string ContainerParameterName = "container";
        /// <summary>
        /// Narrows a reply to the named item; item fetches pass it, whole-container fetches do not.
        /// </summary>
        private const string OnlyItemsParameterName = "only-items";

        /// <summary>
        /// Query-string punctuation held as named constants; the addresses in this class are built
        /// through QueryHelper from a base address and a parameter map.
        /// </summary>
        private const string ParametersDelimiter = "&";
        private const string NameValueSeparator = "="; 
        private const string QuerySeparator = "?"; 
        /// <summary>
        /// Targeting parameters. Each is added only by the getters that need it, so one container
        /// can answer differently per permile, country, referrer, start date, build number, build
        /// type or partner.
        /// </summary>
        private const string PermileParamName = "permile";
        private const string CountryParamName = "country";
        private const string ReferrerParamName = "referrer";
        private const string StartDateParamName = "start_date";
        private const string BuildNumberParamName = "build_number";
        private const string BuildTypeParamName = "build_type";
        private const string PartnerParamName = "partner";
        #endregion

        /// <summary>
        /// Holds tagmanger url
        /// </summary>
        private readonly string tagManagerAddress;
        /// <summary>
        /// Base address plus the fixed config path, computed once in the constructor and reused by
        /// every request.
        /// </summary>
        private readonly string defaultMatchConfigUrl;

        /// <summary>
        /// Default constructur
        /// </summary>
        public TagManagerApi(string tagManagerUrl)
        {
            // Stored as given; nothing here checks or normalizes it.
            this.tagManagerAddress = tagManagerUrl;
            // Plain string concatenation: a base without a trailing slash gets the path joined
            // directly, while a base ending in a slash ends up with a doubled slash before config.
            this.defaultMatchConfigUrl = this.tagManagerAddress + DefaultMatchConfig;
        }

        /// <summary>
        /// Returns a fixed number from code; no request is made.
        /// </summary>
        public long GetVersion()
        {
            return 2;
        }

        /// <summary>
        /// Get trial configuration for WPF
        /// </summary>
        public async Task<TrialJsonConfig> GetWpfTrialConfiguration()
        {
            // Whole-container fetch: only the container parameter is sent and the full reply is
            // deserialized into the result type. The getters down to the monetization ones all
            // follow this pattern.
            return await GetDefaultConfigItems<TrialJsonConfig>(TrialContainerId);
        }

        /// <summary>
        /// Get trial configuration for PDFExtra WPF
        /// </summary>
        public async Task<TrialJsonConfig> GetWpfPdfExtraTrialConfiguration()
        {
            return await GetDefaultConfigItems<TrialJsonConfig>(PdfExtraTrialContainerId);
        }

        /// <summary>
        /// Get go premium configuration for WPF
        /// </summary>
        public async Task<GoPremiumJsonConfig> GetWpfGoPremiumConfiguration()
        {
            return await GetDefaultConfigItems<GoPremiumJsonConfig>(GoPremiumContainerId);
        }

        /// <summary>
        /// Get go premium configuration for UWP
        /// </summary>
        public async Task<GoPremiumJsonConfig> GetUwpGoPremiumConfiguration()
        {
            return await GetDefaultConfigItems<GoPremiumJsonConfig>(UwpGoPremiumContainerId);
        }

        /// <summary>
        /// Get go premium configuration for PDFExtra UWP
        /// </summary>
        public async Task<GoPremiumJsonConfig> GetUwpPdfExtraGoPremiumConfiguration()
        {
            return await GetDefaultConfigItems<GoPremiumJsonConfig>(UwpPdfExtraGoPremiumContainerId);
        }

        /// <summary>
        /// Get Microsoft Store product rating configuration
        /// </summary>
        public async Task<RateProductJsonConfig> GetMicrosoftStoreRateProductConfiguration()
        {
            return await GetDefaultConfigItems<RateProductJsonConfig>(MicrosoftStoreProductRatingContainerId);
        }

        /// <summary>
        /// Get Microsoft Store product rating configuration for PDFExtra
        /// </summary>
        public async Task<RateProductJsonConfig> GetMicrosoftStorePdfExtraRateProductConfiguration()
        {
            return await GetDefaultConfigItems<RateProductJsonConfig>(MicrosoftStorePdfExtraProductRatingContainerId);
        }

        /// <summary>
        /// Get product rating configuration for AmazonStore
        /// </summary>
        public async Task<RateProductJsonConfig> GetAmazonStoreRateProductConfiguration()
        {
            return await GetDefaultConfigItems<RateProductJsonConfig>(AmazonStoreProductRatingContainerId);
        }

        /// <summary>
        /// Get PDFExtra product rating configuration for AmazonStore
        /// </summary>
        public async Task<RateProductJsonConfig> GetAmazonStorePdfExtraRateProductConfiguration()
        {
            return await GetDefaultConfigItems<RateProductJsonConfig>(AmazonStorePdfExtraProductRatingContainerId);
        }

        /// <summary>
        /// Get go premium configuration for PDFExtra WPF
        /// </summary>
        public async Task<GoPremiumJsonConfig> GetWpfPdfExtraGoPremiumConfiguration()
        {
            return await GetDefaultConfigItems<GoPremiumJsonConfig>(PdfExtraGoPremiumContainerId);
        }

        /// <summary>
        /// The container comes from the caller, usually one of the public personal promo constants,
        /// and the whole reply is deserialized.
        /// </summary>
        public async Task<PersonalPromoJsonConfig> GetWpfPersonalPromoConfiguration(string containerId)
        {
            return await GetDefaultConfigItems<PersonalPromoJsonConfig>(containerId);
        }

        /// <summary>
        /// Performs the same request and parsing as the getter above; only the name differs.
        /// </summary>
        public async Task<PersonalPromoJsonConfig> GetWpfPdfPersonalPromoDaysConfiguration(string containerId)
        {
            return await GetDefaultConfigItems<PersonalPromoJsonConfig>(containerId);
        }

        /// <summary>
        /// Get wpf monetization configuration
        /// </summary>
        public async Task<MonetizationJsonConfig> GetWpfMonetiozationConfiguration()
        {
            return await GetDefaultConfigItems<MonetizationJsonConfig>(WpfMonetizationContainerId);
        }

        /// <summary>
        /// Get uwp monetization configuration
        /// </summary>
        public async Task<MonetizationJsonConfig> GetUwpMonetiozationConfiguration()
        {
            return await GetDefaultConfigItems<MonetizationJsonConfig>(UwpMonetizationContainerId);
        }
        
        /// <summary>
        /// Get wpf synchornizer configuration
        /// </summary>
        public async Task<WpfSynchronizerJsonConfig> GetWpfSynchronizerConfiguration(int permile, string startDate)
        {
            // Read from the running assembly on each call, so the server sees the build that is
            // actually executing.
            var buildNumber = GetBuildNumber();

            // Keys must be distinct, since a duplicate key in a dictionary initializer throws
            // ArgumentException at run time. The permile integer is sent as its decimal text, so
            // 250 becomes "250".
            var queryParams = new Dictionary<string, string>
            {
                {ContainerParameterName, WpfSynchronizerConfiguration},
                {BuildNumberParamName, buildNumber},
                {PermileParamName, permile.ToString()},
                {StartDateParamName, startDate}
            };

            // No only-items parameter is sent, so the whole filtered container is deserialized,
            // unlike the item fetches that read a single property.
            return await GetDefaultConfigItems<WpfSynchronizerJsonConfig>(queryParams);
        }

        /// <summary>
        /// Requests the analytics item from the synchronizer container through the desktop path,
        /// which also sends buildType.
        /// </summary>
        public async Task<GoogleAnalyticsJsonConfig> GetWpfSynchronizerGoogleAnalyticsConfiguration(string buildType)
        {
            return await GetWpfGoogleAnalyticsConfiguration(WpfSynchronizerConfiguration, buildType);
        }

        public async Task<GoogleAnalyticsJsonConfig> GetUwpSynchronizerGoogleAnalyticsConfiguration()
        {
            return await GetUwpGoogleAnalyticsConfiguration(UwpSynchronizerConfiguration);
        }

		/// <summary>
        /// Get UWP PDFExtra inapps configuration
        /// </summary>
		public async Task<UwpPdfExtraInAppsJsonConfig> GetUWPPDFExtraInAppsConfiguration()
		{
		    // Item fetch: the item name appears twice, once as the server-side filter and once as
		    // the key that Evaluate reads from the reply.
		    var queryParams = new Dictionary<string, string>
		    {
		        {ContainerParameterName, UwpPdfExtraContainerId},
		        {OnlyItemsParameterName, UWPPDFExtraInAppsConfigurationItem},
            };

		    // Resolves to the default value of the type, null for a class, when the reply has no
		    // property with this name.
		    return await Evaluate<UwpPdfExtraInAppsJsonConfig>(queryParams, UWPPDFExtraInAppsConfigurationItem);
		}

        /// <summary>
        /// Get wpf PDFExtra winback configuration
        /// </summary>
        public async Task<WinBackJsonConfig> GetWpfPDFExtraWinBackConfiguration()
        {
            var queryParams = new Dictionary<string, string>
            {
                {ContainerParameterName, WpfPDFExtraConfigurationContainerId},
                {OnlyItemsParameterName, WpfPDFExtraWinBackConfigurationItem},
            };

            return await Evaluate<WinBackJsonConfig>(queryParams, WpfPDFExtraWinBackConfigurationItem);
        }

        /// <summary>
        /// Get wpf PDFExtra paypro configuration
        /// </summary>
        public async Task<PayProJsonConfig> GetWpfPDFExtraPayProConfiguration(int permile, string startDate)
        {
            // PayPro settings depend on the caller's permile bucket and start date, so both go
            // into the query next to the item filter.
            var queryParams = new Dictionary<string, string>
            {
                {ContainerParameterName, WpfPDFExtraConfigurationContainerId},
                {OnlyItemsParameterName, WpfPDFExtraPayProConfigurationItem},
                {PermileParamName, permile.ToString()},
                {StartDateParamName, startDate}
            };

            return await Evaluate<PayProJsonConfig>(queryParams, WpfPDFExtraPayProConfigurationItem);
        }

        /// <summary>
        /// Only permile is sent here, with no start date or build number.
        /// </summary>
        public async Task<SkipPremiumFeaturesScreenJsonConfig> GetWpfPDFExtraSkipPremiumFeaturesScreenConfiguration(int permile)
        {
            var queryParams = new Dictionary<string, string>
            {
                {ContainerParameterName, WpfPDFExtraConfigurationContainerId},
                {OnlyItemsParameterName, WpfPDFExtraSkipPremiumFeaturesScreenConfigurationItem},
                {PermileParamName, permile.ToString()},
            };

            return await Evaluate<SkipPremiumFeaturesScreenJsonConfig>(queryParams, WpfPDFExtraSkipPremiumFeaturesScreenConfigurationItem);
        }

        /// <summary>
        /// Get uwp synchornizer configuration
        /// </summary>
        public async Task<UwpSynchronizerJsonConfig> GetUwpSynchronizerConfiguration(int permile, string startDate)
        {
            var buildNumber = GetBuildNumber();

            var queryParams = new Dictionary<string, string>
            {
                {ContainerParameterName, UwpSynchronizerConfiguration},
                {BuildNumberParamName, buildNumber},
                {PermileParamName, permile.ToString()},
                {StartDateParamName, startDate}
            };

            // Store counterpart of the desktop synchronizer fetch; it also deserializes the whole
            // reply rather than one item.
            return await GetDefaultConfigItems<UwpSynchronizerJsonConfig>(queryParams);
        }

        /// <summary>
        /// Get UWP Office Suite Multi inapps configuration
        /// </summary>
        public async Task<UwpMultiInAppsJsonConfiguration> GetUwpOfficeSuiteMultiInAppsConfiguration(int permile, string startDate)
        {
            var buildNumber = GetBuildNumber();

            // Combines the item filter with permile, start date and build number, so the server
            // can vary the multi in-app settings by all three.
            var queryParams = new Dictionary<string, string>
            {
                {ContainerParameterName, UwpOfficeSuiteContainerId},
                {OnlyItemsParameterName, UwpOfficeSuiteMultiInAppsConfigItem},
                {PermileParamName, permile.ToString()},
                {StartDateParamName, startDate},
                {BuildNumberParamName, buildNumber},
            };

            return await Evaluate<UwpMultiInAppsJsonConfiguration>(queryParams, UwpOfficeSuiteMultiInAppsConfigItem);
        }

        /// <summary>
        /// Get wpf office suite winback configuration
        /// </summary>
        public async Task<WinBackJsonConfiguration> GetWpfOfficeSuiteWinBackConfiguration()
        {
            // Delegates to the shared win-back helper with the desktop suite container.
            return await GetWpfWinBackConfiguration(WpfOfficeSuiteContainerId);
        }

        /// <summary>
        /// Get wpf office suite autosave configuration
        /// </summary>
        public async Task<AutoSaveJsonConfiguration> GetWpfOfficeSuiteAutoSaveConfiguration(int permile)
        {
            // The desktop and store variants share one helper and differ only in the container
            // name passed in.
            return await GetAutoSaveConfiguration(WpfOfficeSuiteContainerId, permile);
        }

        /// <summary>
        /// Get uwp office suite autosave configuration
        /// </summary>
        public async Task<AutoSaveJsonConfiguration> GetUwpOfficeSuiteAutoSaveConfiguration(int permile)
        {
            return await GetAutoSaveConfiguration(UwpOfficeSuiteContainerId, permile);
        }

        /// <summary>
        /// Get wpf office startup login configuration
        /// </summary>
        public async Task<StartupLoginJsonConfiguration> GetWpfOfficeStartupLoginConfiguration()
        {
            return await GetWpfStartupLoginConfiguration(WpfOfficeSuiteContainerId);
        }

        /// <summary>
        /// Get wpf office Google Analytics configuration
        /// </summary>
        public async Task<GoogleAnalyticsJsonConfig> GetWpfOfficeGoogleAnalyticsConfiguration(string buildType)
        {
            return await GetWpfGoogleAnalyticsConfiguration(WpfOfficeSuiteContainerId, buildType);
        }

        /// <summary>
        /// Get uwp office Google Analytics configuration
        /// </summary>
        public async Task<GoogleAnalyticsJsonConfig> GetUwpOfficeGoogleAnalyticsConfiguration()
        {
            return await GetUwpGoogleAnalyticsConfiguration(UwpOfficeSuiteContainerId);
        }

        /// <summary>
        /// Get wpf PDFExtra Google Analytics configuration
        /// </summary>
        public async Task<GoogleAnalyticsJsonConfig> GetWpfPdfExtraGoogleAnalyticsConfiguration(string buildType)
        {
            return await GetWpfGoogleAnalyticsConfiguration(WpfPDFExtraConfigurationContainerId, buildType);
        }

        /// <summary>
        /// Get uwp PDFExtra Google Analytics configuration
        /// </summary>
        public async Task<GoogleAnalyticsJsonConfig> GetUwpPdfExtraGoogleAnalyticsConfiguration()
        {
            return await GetUwpGoogleAnalyticsConfiguration(UwpPdfExtraContainerId);
        }

        #region pdfextra

        /// <summary>
        /// Get wpf PDFExtra startup login configuration
        /// </summary>
        public async Task<StartupLoginJsonConfiguration> GetWpfPdfExtraStartupLoginConfiguration()
        {
            return await GetWpfStartupLoginConfiguration(WpfPDFExtraConfigurationContainerId);
        }
        #endregion

        /// <summary>
        /// The caller supplies the targeting values; the container and item name are fixed by the
        /// helper and this method.
        /// </summary>
        public async Task<ViewModeJsonConfig> GetWpfViewModeGroupConfiguration(int permile, string country, string referrer, string startDate)
        {
            return await GetViewModeConfiguration<ViewModeJsonConfig>(WpfViewModeConfigItem, permile, country, referrer, startDate);
        }

        /// <summary>
        /// Uses the third component of the executing assembly's version.
        /// </summary>
        private static string GetBuildNumber()
        {
            // For an assembly version of 10.4.2051.0 this yields "2051"; the major, minor and
            // revision parts are not sent.
            return Assembly.GetExecutingAssembly().GetName().Version.Build.ToString();
        }

        /// <summary>
        /// Generic so that different view mode item types can share one request; the item name
        /// doubles as the filter and the reply key.
        /// </summary>
        private async Task<T> GetViewModeConfiguration<T>(string viewModeConfigItem, int permile, string country, string referrer, string startDate)
        {
            var buildNumber = GetBuildNumber();
            
            // Carries the widest set of targeting values in this class: seven parameters against
            // the test container.
            var queryParams = new Dictionary<string, string>
            {
                {ContainerParameterName, ABTestContainerId},
                {OnlyItemsParameterName, viewModeConfigItem},
                {PermileParamName, permile.ToString()},
                {CountryParamName, country},
                {ReferrerParamName, referrer},
                {StartDateParamName, startDate},
                {BuildNumberParamName, buildNumber}
            };

            // A reply without the requested item yields the default value of T instead of an
            // error.
            return await Evaluate<T>(queryParams, viewModeConfigItem);
        }

        /// <summary>
        /// Get wpf office mail translations configuration
        /// </summary>
        public async Task<MailTranslationsJsonConfig> GetWpfMailTranslationsConfiguration()
        {
            return await GetMailTranslationsConfiguration(WpfOfficeSuiteContainerId);
        }

        /// <summary>
        /// Get uwp office mail translations configuration
        /// </summary>
        public async Task<MailTranslationsJsonConfig> GetUwpMailTranslationsConfiguration()
        {
            return await GetMailTranslationsConfiguration(UwpOfficeSuiteContainerId);
        }

        /// <summary>
        /// Private method to get any config from tag manager
        /// </summary>
        private async Task<T> GetDefaultConfigItems<T>(string containerId)
        {
            // A new helper is created for each request; no builder state is kept between calls.
            var queryHelper = new QueryHelper();

            // Adds the single container parameter to the base config address.
            var address = queryHelper.AddQueryString(this.defaultMatchConfigUrl, ContainerParameterName, containerId);

            var response = await CallTagManager(address);

            // The whole reply becomes T, so the top-level JSON must match the shape of T itself,
            // not a wrapper keyed by item name.
            return ParseJsonResponse<T>(response);
        }

        /// <summary>
        /// Private method to get any config from tag manager
        /// </summary>
        private async Task<T> GetDefaultConfigItems<T>(IDictionary<string, string> queryParams)
        {
            // Same flow as the overload above, but every entry of the map becomes a query
            // parameter.
            var queryHelper = new QueryHelper();

            var address = queryHelper.AddQueryString(this.defaultMatchConfigUrl, queryParams);

            var response = await CallTagManager(address);

            return ParseJsonResponse<T>(response);
        }

        /// <summary>
        /// Performs one GET and returns the body text, or an empty string when the response is not
        /// HTTP 200 OK.
        /// </summary>
        private async Task<string> CallTagManager(string address)
        {
            // Stays empty unless the status check below passes, so callers receive "" for non-HTTP
            // responses and for success codes other than 200.
            var responseText = string.Empty;

            // The scheme of the address picks the request type; for http and https this is an
            // HttpWebRequest.
            var request = WebRequest.Create(address);
            // For an HttpWebRequest, error statuses surface as a WebException thrown here rather
            // than as a status value, so such failures propagate to the caller. The using block
            // disposes the response on every path.
            using (var response = await request.GetResponseAsync())
            {
                var httpResponse = response as HttpWebResponse;

                // Only an exact 200 passes; a 204 with no body, for example, leaves the result
                // empty.
                if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.OK)
                {
                    // The true argument lets the reader detect the encoding from a byte order
                    // mark, falling back to UTF-8 when there is none.
                    using (var sr = new StreamReader(response.GetResponseStream(), true))
                    {
                        responseText = sr.ReadToEnd();
                    }
                }
            }

            // Callers parse this with JToken.Parse, and an empty string is not valid JSON, so an
            // empty result surfaces as a parse exception in the caller.
            return responseText;
        }

        /// <summary>
        /// Parses the text first, so malformed JSON fails here with a JSON reader exception before
        /// any deserialization into T is attempted.
        /// </summary>
        private T ParseJsonResponse<T>(string response)
        {
            // The reply may be an object, an array or a single value, since any JSON token is
            // accepted at this step.
            var jResults = JToken.Parse(response);
            // The parsed token is written back out as text, and that text reaches GetResult
            // through string's implicit conversion to JToken.
            var result = GetResult<T>(jResults.ToString());

            return result;
        }

        /// <summary>
        /// Deserializes from the token's text with the default Json.NET settings, so property names
        /// map onto TResult by default binding rules.
        /// </summary>
        private TResult GetResult<TResult>(JToken jresult)
        {
            return JsonConvert.DeserializeObject<TResult>(jresult.ToString());
        }

        /// <summary>
        /// Item fetch shared by every getter that sends only-items: builds the address, calls the
        /// server and extracts the single named property before deserializing it.
        /// </summary>
        private async Task<T> Evaluate<T>(IDictionary<string, string> queryParams, string configItem)
        {
            var queryHelper = new QueryHelper();

            var address = queryHelper.AddQueryString(this.defaultMatchConfigUrl, queryParams);

            var response = await CallTagManager(address);
            // Indexing by name works on a top-level JSON object and gives null for an absent key;
            // a reply whose top level is not an object cannot be indexed this way.
            var result = JToken.Parse(response)[configItem];

            // A missing item returns default(T), null for reference types, so callers must handle
            // null instead of expecting an exception.
            return result == null ? default(T) : GetResult<T>(result);
        }
    
        /// <summary>
        /// Shared by the desktop suite win-back getter; sends only the container and the item
        /// filter.
        /// </summary>
        private async Task<WinBackJsonConfiguration> GetWpfWinBackConfiguration(string containerId)
        {
            var queryParams = new Dictionary<string, string>
            {
                {ContainerParameterName, containerId},
                {OnlyItemsParameterName, WinBackConfigItem},
            };

            return await Evaluate<WinBackJsonConfiguration>(queryParams, WinBackConfigItem);
        }

        /// <summary>
        /// Adds permile and build number to the autosave item request, so autosave settings can
        /// differ by bucket and by build.
        /// </summary>
        private async Task<AutoSaveJsonConfiguration> GetAutoSaveConfiguration(string containerId, int permile)
        {
            var buildNumber = GetBuildNumber();

            var queryParams = new Dictionary<string, string>
            {
                { ContainerParameterName, containerId },
                { OnlyItemsParameterName, AutoSaveConfigItem },
                { PermileParamName, permile.ToString() },
                { BuildNumberParamName, buildNumber }
            };

            return await Evaluate<AutoSaveJsonConfiguration>(queryParams, AutoSaveConfigItem);
        }

        /// <summary>
        /// Serves both the suite and the PDFExtra startup login getters, which differ only in
        /// container.
        /// </summary>
        private async Task<StartupLoginJsonConfiguration> GetWpfStartupLoginConfiguration(string containerId)
        {
            var queryParams = new Dictionary<string, string>
            {
                {ContainerParameterName, containerId},
                {OnlyItemsParameterName, StartupLoginConfigItem},
            };

            return await Evaluate<StartupLoginJsonConfiguration>(queryParams, StartupLoginConfigItem);
        }

        /// <summary>
        /// Desktop analytics request; unlike the store variant it also sends buildType, so the
        /// reply can differ between build types of the same build number.
        /// </summary>
        private async Task<GoogleAnalyticsJsonConfig> GetWpfGoogleAnalyticsConfiguration(string containerId, string buildType)
        {
            var buildNumber = GetBuildNumber();

            var queryParams = new Dictionary<string, string>
            {
                { ContainerParameterName, containerId },
                { OnlyItemsParameterName, GAMeasurementIdConfigItem },
                { BuildTypeParamName, buildType },
                { BuildNumberParamName, buildNumber }
            };

            return await Evaluate<GoogleAnalyticsJsonConfig>(queryParams, GAMeasurementIdConfigItem);
        }

        /// <summary>
        /// Store analytics request with build number but without build type.
        /// </summary>
        private async Task<GoogleAnalyticsJsonConfig> GetUwpGoogleAnalyticsConfiguration(string containerId)
        {
            var buildNumber = GetBuildNumber();

            var queryParams = new Dictionary<string, string>
            {
                { ContainerParameterName, containerId },
                { OnlyItemsParameterName, GAMeasurementIdConfigItem },
                { BuildNumberParamName, buildNumber }
            };

            return await Evaluate<GoogleAnalyticsJsonConfig>(queryParams, GAMeasurementIdConfigItem);
        }

        /// <summary>
        /// Requests only the mail translations item from the given container; no targeting
        /// parameters are sent.
        /// </summary>
        private async Task<MailTranslationsJsonConfig> GetMailTranslationsConfiguration(string containerId)
        {
            var queryParams = new Dictionary<string, string>
            {
                {ContainerParameterName, containerId},
                {OnlyItemsParameterName, MailTranslationsConfigItem},
            };

            return await Evaluate<MailTranslationsJsonConfig>(queryParams, MailTranslationsConfigItem);
        }
    }

    /// <summary>
    /// All three configuration contracts share this contract name and namespace, so serialized
    /// instances of each carry the same root element name and namespace.
    /// </summary>
    [DataContract(Name = "TagManagerConfiguration", Namespace = "http://quarefen.com")]
    public class UwpTagManagerConfiguration : ITagManagerConfiguration
    {
        /// <summary>
        /// The DataMember names fix the serialized names, so a property can be renamed in code
        /// without breaking stored data as long as Name is kept.
        /// </summary>
        [DataMember(Name = "UwpGoPremiumConfiguration", IsRequired = false)]
        public GoPremiumConfiguration UwpGoPremiumConfiguration { get; set; }

        /// <summary>
        /// IsRequired = false lets deserialization succeed when the member is absent; the property
        /// is then left at null.
        /// </summary>
        [DataMember(Name = "RateProductConfiguration", IsRequired = false)]
        public RateProductConfiguration RateProductConfiguration { get; set; }

        [DataMember(Name = "MonetizationConfiguration", IsRequired = false)]
        public MonetizationConfiguration MonetizationConfiguration { get; set; }

        [DataMember(Name = "MailTranslationsConfiguration", IsRequired = false)]
        public MailTranslationsConfiguration MailTranslationsConfiguration { get; set; }

        [DataMember(Name = "AutoSaveConfiguration", IsRequired = false)]
        public AutoSaveConfiguration AutoSaveConfiguration { get; set; }

        [DataMember(Name = "GoogleAnalyticsConfiguration", IsRequired = false)]
        public GoogleAnalyticsConfiguration GoogleAnalyticsConfiguration { get; set; }
    }

    /// <summary>
    /// Desktop PDFExtra settings, including the win-back type from the PDFExtra namespace, which is
    /// named in full to keep it apart from the other WinBack namespace in scope.
    /// </summary>
    [DataContract(Name = "TagManagerConfiguration", Namespace = "http://quarefen.com")]
    public class WpfPdfExtraTagManagerConfiguration : ITagManagerConfiguration
    {
        [DataMember(Name = "GoPremiumConfiguration", IsRequired = false)]
        public GoPremiumConfiguration GoPremiumConfiguration { get; set; }

        [DataMember(Name = "TrialConfiguration", IsRequired = false)]
        public TrialConfiguration TrialConfiguration { get; set; }

        [DataMember(Name = "StartupLoginConfiguration", IsRequired = false)]
        public StartupLoginConfiguration StartupLoginConfiguration { get; set; }

        [DataMember(Name = "PayProConfiguration", IsRequired = false)]
        public PayProConfiguration PayProConfiguration { get; set; }

        [DataMember(Name = "WinBackConfiguration", IsRequired = false)]
        public PDFExtra.WinBack.WinBackConfiguration WinBackConfiguration { get; set; }

        [DataMember(Name = "GoogleAnalyticsConfiguration", IsRequired = false)]
        public GoogleAnalyticsConfiguration GoogleAnalyticsConfiguration { get; set; }

        [DataMember(Name = "SkipPremiumFeaturesScreenConfiguration", IsRequired = false)]
        public SkipPremiumFeaturesScreenConfiguration SkipPremiumFeaturesScreenConfiguration { get; set; }
    }

    /// <summary>
    /// Store PDFExtra settings: go premium, in-app and analytics sections.
    /// </summary>
    [DataContract(Name = "TagManagerConfiguration", Namespace = "http://quarefen.com")]
    public class UwpPdfExtraTagManagerConfiguration : ITagManagerConfiguration
    {
        [DataMember(Name = "UwpGoPremiumConfiguration", IsRequired = false)]
        public GoPremiumConfiguration UwpGoPremiumConfiguration { get; set; }

        /// <summary>
        /// IsRequired is not set, and its default is false, so this member is also optional on
        /// deserialization.
        /// </summary>
        [DataMember(Name = "InApps")]
        public UwpPdfExtraInAppsConfig InApps { get; set; }

        [DataMember(Name = "GoogleAnalyticsConfiguration", IsRequired = false)]
        public GoogleAnalyticsConfiguration GoogleAnalyticsConfiguration { get; set; }
    }
}
