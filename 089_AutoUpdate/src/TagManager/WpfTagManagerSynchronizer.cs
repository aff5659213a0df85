/*
 * Downloads a set of feature configurations from the tag manager service at
 * AppConfiguration.TagManagerUrl and writes them together as one XML file. SyncAsync overrides the
 * base class hook and builds a WpfTagManagerConfiguration by passing each section's getter to the
 * base class's GetConfigurationOrNull, one section after another. Some getters use dedicated
 * downloaders. Others fetch raw JSON through TagManagerApi and turn it into a typed section with a
 * matching converter. Once every section is in place, the shared synchronization info gets a
 * timestamp and version, and the whole configuration is saved.
 */
using System;
using System.Threading.Tasks;
using QuareFen.Logging;
using QuareFen.ApplicationsExtensions;
using QuareFen.ApplicationsExtensions.ABTests;
using QuareFen.ApplicationsExtensions.TagManager;
using QuareFen.ApplicationsExtensions.Utils;
using OfficeSuite.TagManager;
using OfficeSuite.TagManager.Collaboration;
using OfficeSuite.TagManager.GoogleAnalytics;
using OfficeSuite.TagManager.GoPremium;
using OfficeSuite.TagManager.Mail;
using OfficeSuite.TagManager.Monetization;
using OfficeSuite.TagManager.PersonalPromo;
using OfficeSuite.TagManager.RateProduct;
using OfficeSuite.TagManager.StartupLogin;
using OfficeSuite.TagManager.Trial;
using OfficeSuite.TagManager.WinBack;
using WinBackConfiguration = OfficeSuite.TagManager.WinBack.WinBackConfiguration;

namespace AutoUpdate.TagManager
{
    public class WpfTagManagerSynchronizer : TagManagerSynchronizerBase
    {
        private readonly ABTestsParametersProvider abTestsParametersProvider;

        /// <summary>
        /// The interval and synchronization info go to the base class; this class only stores the
        /// A/B tests provider.
        /// </summary>
        public WpfTagManagerSynchronizer(
            double syncIntervalMs,
            ITagManagerSynchronizationInfo tagManagerSynchronizationInfo,
            ABTestsParametersProvider abTestsParametersProvider)
            : base(syncIntervalMs, tagManagerSynchronizationInfo)
        {
            this.abTestsParametersProvider = abTestsParametersProvider;
        }

        protected override async Task SyncAsync()
        {
            // Any exception raised while building the configuration or updating the
            // synchronization info ends up here and is logged as a download failure. In that case
            // Save is never reached, so this run writes no file.
            try
            {
                Log.WriteRelease(nameof(WpfTagManagerSynchronizer), "Tag manager synchronization started.");

                // Each await finishes before the next property's getter starts, so sections are
                // fetched in this order, one request at a time. The total time is the sum of all
                // the requests.
                WpfTagManagerConfiguration tagManagerConfiguration = new WpfTagManagerConfiguration
                {
                    GoPremiumConfiguration =
                        await GetConfigurationOrNull(GetGoPremiumConfiguration),
                    TrialConfiguration = await GetConfigurationOrNull(GetTrialConfiguration),
                    PersonalPromo1Configuration = await GetConfigurationOrNull(() =>
                        GetPersonalPromoConfiguration("PersonalPromo-Windows1-New")),
                    PersonalPromo2Configuration = await GetConfigurationOrNull(() =>
                        GetPersonalPromoConfiguration("PersonalPromo-Windows2-New")),
                    PersonalPromo3Configuration = await GetConfigurationOrNull(() =>
                        GetPersonalPromoConfiguration("PersonalPromo-Windows3-New")),
                    MonetizationConfiguration = await GetConfigurationOrNull(GetMonetizationConfiguration),
                    RateProductConfiguration = await GetConfigurationOrNull(GetRateProductConfiguration),
                    WinBackConfiguration = await GetConfigurationOrNull(GetWinBackConfiguration),
                    StartupLoginConfiguration = await GetConfigurationOrNull(GetStartupLoginConfiguration),
                    MailTranslationsConfiguration = await GetConfigurationOrNull(GetMailTranslationsConfiguration),
                    AutoSaveConfiguration = await GetConfigurationOrNull(GetAutoSaveConfiguration),
                    GoogleAnalyticsConfiguration = await GetConfigurationOrNull(GetGoogleAnalyticsConfiguration)
                };

                // These two values are set before the save attempt, so they are updated even when
                // writing the file fails below.
                tagManagerSynchronizationInfo.LastSynchronizationUtc = DateTime.UtcNow;
                tagManagerSynchronizationInfo.TagManagerVersion = tagManager.GetVersion();

                // This inner try gives save errors their own log message and keeps them from
                // reaching the outer download-failure handler.
                try
                {
                    // All sections go into the single file at
                    // PathConstants.TagManagerConfigurationFile.
                    var tagManagerXmlSerializer =
                        new TagManagerXmlSerializer<WpfTagManagerConfiguration>(PathConstants
                            .TagManagerConfigurationFile);
                    tagManagerXmlSerializer.Save(tagManagerConfiguration);

                    Log.WriteRelease(nameof(WpfTagManagerSynchronizer),
                        "Tag manager synchronization finished successfully.");
                }
                catch (Exception e)
                {
                    Log.WriteRelease(nameof(WpfTagManagerSynchronizer), "Failed to save tag manager configuration. {0}",
                        e);
                }
            }
            catch (Exception e)
            {
                Log.WriteRelease(nameof(WpfTagManagerSynchronizer), "Failed to download tag manager configuration. {0}",
                    e);
            }
        }

        /// <summary>
        /// Unlike the other downloader-based sections, the rate product section uses the Amazon
        /// Store downloader.
        /// </summary>
        private async Task<RateProductConfiguration> GetRateProductConfiguration()
        {
            return await new AmazonStoreRateProductConfigurationDownloader(AppConfiguration.TagManagerUrl)
                .DownloadAsync();
        }

        private async Task<GoPremiumConfiguration> GetGoPremiumConfiguration()
        {
            return await new WpfGoPremiumConfigurationDownloader(AppConfiguration.TagManagerUrl).DownloadAsync();
        }

        private async Task<TrialConfiguration> GetTrialConfiguration()
        {
            return await new WpfTrialConfigurationDownloader(AppConfiguration.TagManagerUrl).DownloadAsync();
        }

        /// <summary>
        /// containerId selects which personal promo container is requested, for example
        /// "PersonalPromo-Windows1-New" for the first slot.
        /// </summary>
        private async Task<PersonalPromoConfiguration> GetPersonalPromoConfiguration(string containerId)
        {
            return await new WpfPersonalPromoConfigurationDownloader(AppConfiguration.TagManagerUrl)
                .DownloadAsync(containerId);
        }

        private async Task<MonetizationConfiguration> GetMonetizationConfiguration()
        {
            return await new WpfMonetizationConfigurationDownloader(AppConfiguration.TagManagerUrl).DownloadAsync();
        }

        /// <summary>
        /// JSON-based sections follow one pattern: a new TagManagerApi for the configured URL
        /// fetches the raw JSON, and a section-specific converter builds the typed configuration.
        /// </summary>
        private async Task<WinBackConfiguration> GetWinBackConfiguration()
        {
            var jsonConfiguration = await new TagManagerApi(AppConfiguration.TagManagerUrl).GetWpfOfficeSuiteWinBackConfiguration();
            var converter = new JsonToWinBackConfigConverter();
            return converter.Convert(jsonConfiguration);
        }
        private async Task<StartupLoginConfiguration> GetStartupLoginConfiguration()
        {
            var jsonConfiguration = await new TagManagerApi(AppConfiguration.TagManagerUrl).GetWpfOfficeStartupLoginConfiguration();
            var converter = new JsonToStartupLoginConfigConverter();
            return converter.Convert(jsonConfiguration);
        }

        private async Task<GoogleAnalyticsConfiguration> GetGoogleAnalyticsConfiguration()
        {
            var tagManagerApi = new TagManagerApi(AppConfiguration.TagManagerUrl);
            // The build type is passed as a string, so the request depends on which build this
            // application was configured as.
            string buildType = AppConfiguration.BuildType.Stringify();
            var jsonConfiguration = await tagManagerApi.GetWpfOfficeGoogleAnalyticsConfiguration(buildType);
            var converter = new JsonToGoogleAnalyticsConfigConverter();
            return converter.Convert(jsonConfiguration);
        }
        
        private async Task<MailTranslationsConfiguration> GetMailTranslationsConfiguration()
        {
            var jsonConfiguration = await new TagManagerApi(AppConfiguration.TagManagerUrl).GetWpfMailTranslationsConfiguration();
            var converter = new JsonToMailTranslationsConfigConverter();
            return converter.Convert(jsonConfiguration);
        }

        private async Task<AutoSaveConfiguration> GetAutoSaveConfiguration()
        {
            // The local name tagManager refers to this TagManagerApi instance and hides the base
            // class member used in SyncAsync.
            var tagManager = new TagManagerApi(AppConfiguration.TagManagerUrl);
            var permileProvider = new PermileProvider();
            // The permile value must be awaited before the request, because the auto-save JSON is
            // requested with it as an argument.
            int permile = await permileProvider.ProvideAsync();

            var jsonConfiguration = await tagManager.GetWpfOfficeSuiteAutoSaveConfiguration(permile);
            var converter = new JsonToAutoSaveConfigConverter();
            return converter.Convert(jsonConfiguration);
        }
    }
}
