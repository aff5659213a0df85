/*
 * Builds one WpfPdfExtraTagManagerConfiguration by downloading seven sections from the tag-manager
 * service at AppConfiguration.TagManagerUrl. It then records the sync time and tag-manager version
 * in the shared synchronization info and saves the whole object as XML to the PDF Extra
 * configuration file. SyncAsync awaits the private getters one after another through
 * GetConfigurationOrNull. Each getter creates its own TagManagerApi or downloader and maps the
 * reply into an OfficeSuite configuration type. Download failures and save failures are caught and
 * logged separately, and neither is rethrown.
 */
using QuareFen.Logging;
using MiraLor;
using MiraLor.ABTests;
using MiraLor.TagManager;
using MiraLor.Utils;
using OfficeSuite.TagManager;
using System;
using System.Threading.Tasks;

namespace PdfEditorAutoUpdate.TagManager
{
	public class WpfPdfExtraTagManagerSynchronizer : TagManagerSynchronizerBase
	{
		/// <summary>
		/// The interval and the synchronization info are handed straight to the base synchronizer;
		/// SyncAsync later writes into that same info object.
		/// </summary>
		public WpfPdfExtraTagManagerSynchronizer(double syncIntervalMs, ITagManagerSynchronizationInfo tagManagerSynchronizationInfo)
            : base(syncIntervalMs, tagManagerSynchronizationInfo)
        {
        }

        /// <summary>
        /// Produces no result; its only effects are the saved XML file, the updated synchronization
        /// info and log entries.
        /// </summary>
        protected override async Task SyncAsync()
		{
			Log.WriteRelease(nameof(WpfPdfExtraTagManagerSynchronizer), "Pdf Extra Tag manager synchronization started.");
			try
			{
				var tagManagerConfiguration                 = new WpfPdfExtraTagManagerConfiguration();
				// Sections are fetched strictly in sequence, each await finishing before the next
				// request starts; no section depends on another.
				tagManagerConfiguration.GoPremiumConfiguration            = await GetConfigurationOrNull(GetGoPremiumConfiguration);
				tagManagerConfiguration.TrialConfiguration                = await GetConfigurationOrNull(GetTrialConfiguration);
				tagManagerConfiguration.StartupLoginConfiguration         = await GetConfigurationOrNull(GetStartupLoginConfiguration);
				tagManagerConfiguration.PayProConfiguration               = await GetConfigurationOrNull(GetPdfExtraPayProConfiguration);
				tagManagerConfiguration.WinBackConfiguration              = await GetConfigurationOrNull(GetWinBackConfiguration);
				tagManagerConfiguration.SkipPremiumFeaturesScreenConfiguration = await GetConfigurationOrNull(GetSkipPremiumFeaturesScreenConfiguration);
				tagManagerConfiguration.GoogleAnalyticsConfiguration      = await GetConfigurationOrNull(GetGoogleAnalyticsConfiguration);

				// Set after every fetch but before saving, so a failed save still leaves a fresh
				// timestamp and version.
				tagManagerSynchronizationInfo.LastSynchronizationUtc = DateTime.UtcNow;
				// Here tagManager is the inherited member, not one of the local TagManagerApi
				// instances the getters create.
				tagManagerSynchronizationInfo.TagManagerVersion = tagManager.GetVersion();

				try
				{
					// A single Save writes every section together, so the file always reflects one
					// complete sync pass.
					var xmlSerializer = new TagManagerXmlSerializer<WpfPdfExtraTagManagerConfiguration>(PathConstants.PdfExtraTagManagerConfigurationFile);
					xmlSerializer.Save(tagManagerConfiguration);
					Log.WriteRelease(nameof(WpfPdfExtraTagManagerSynchronizer), "Tag manager synchronization finished successfully.");

				}
				catch (Exception e)
				{
					// A save failure is only logged; the download results are dropped and the
					// previous file content is whatever Save left.
					Log.WriteRelease(nameof(WpfPdfExtraTagManagerSynchronizer), "Failed to save tag manager configuration. {0}", e.ToString());
				}

			}
			catch (Exception e)
			{
				// Reached when a fetch lets an exception through or updating the info fails;
				// nothing is saved in that case.
				Log.WriteRelease(nameof(WpfPdfExtraTagManagerSynchronizer), "Failed to download tag manager configuration. {0}", e.ToString());
			}
		}

		private async Task<OfficeSuite.TagManager.GoogleAnalytics.GoogleAnalyticsConfiguration> GetGoogleAnalyticsConfiguration()
		{
			var tagManager = new TagManagerApi(AppConfiguration.TagManagerUrl);
			// The build type is sent as a string so the service returns the analytics settings for
			// this build, and the JSON reply is converted separately.
			var buildType                           = AppConfiguration.BuildType.Stringify();
			var fbAdsGoogleAnalyticsWpfPdfExtraJson = await tagManager.GetWpfPdfExtraGoogleAnalyticsConfiguration(buildType);

			var googleAnalyticsConfigConverter = new OfficeSuite.TagManager.GoogleAnalytics.JsonToGoogleAnalyticsConfigConverter();
			return googleAnalyticsConfigConverter.Convert(fbAdsGoogleAnalyticsWpfPdfExtraJson);
		}

        private async Task<OfficeSuite.TagManager.PDFExtra.PayProConfiguration> GetPdfExtraPayProConfiguration()
		{
			var tagManager = new TagManagerApi(AppConfiguration.TagManagerUrl);
			var permileProvider = new PermileProvider();
			// Both the permile value and the start date from GetStartDate go into the request; the
			// reply's ABTestgroup is copied into ABTestGroup.
			int permile = await permileProvider.ProvideAsync();
			string startDate = GetStartDate();
			var json = await tagManager.GetWpfPDFExtraPayProConfiguration(permile, startDate);

			return new OfficeSuite.TagManager.PDFExtra.PayProConfiguration
			{
                IsEnabled = json.IsEnabled,
                ABTestGroup = json.ABTestgroup,
				CheckoutURL = json.CheckoutURL,
				RedirectURL = json.RedirectURL
			};
        }

        private async Task<OfficeSuite.TagManager.PDFExtra.WinBack.WinBackConfiguration> GetWinBackConfiguration()
		{
			var tagManager = new TagManagerApi(AppConfiguration.TagManagerUrl);
			// The six reply fields are copied one to one with no defaults or checks.
			var winBackSettings = await tagManager.GetWpfPDFExtraWinBackConfiguration();

			return new OfficeSuite.TagManager.PDFExtra.WinBack.WinBackConfiguration
			{
				DaysBeforeExpirationThreshold = winBackSettings.DaysBeforeExpirationThreshold,
				MaxViewsPerDay = winBackSettings.MaxViewsPerDay,
				MaxViews = winBackSettings.MaxViews,
				DaysBetweenViews = winBackSettings.DaysBetweenViews,
				IsEnabled = winBackSettings.IsEnabled,
				FreeTrialThresholdDays = winBackSettings.FreeTrialThresholdDays,
			};
		}

        private async Task<OfficeSuite.TagManager.PDFExtra.SkipPremiumFeaturesScreenConfiguration> GetSkipPremiumFeaturesScreenConfiguration()
        {
            var tagManager = new TagManagerApi(AppConfiguration.TagManagerUrl);
            var permileProvider = new PermileProvider();
            int permile = await permileProvider.ProvideAsync();
            // Same permile-based request as PayPro, but without a start date.
            var json = await tagManager.GetWpfPDFExtraSkipPremiumFeaturesScreenConfiguration(permile);

            return new OfficeSuite.TagManager.PDFExtra.SkipPremiumFeaturesScreenConfiguration
            {
                ABTestGroup = json.ABTestGroup,
                IsEnabled = json.IsEnabled
            };
        }

        private async Task<OfficeSuite.TagManager.GoPremium.GoPremiumConfiguration> GetGoPremiumConfiguration()
		{
			// GoPremium and Trial leave both download and conversion to dedicated downloader
			// classes.
			var downloader = new OfficeSuite.TagManager.GoPremium.WpfPdfExtraGoPremiumConfigurationDownloader(AppConfiguration.TagManagerUrl);
			return await downloader.DownloadAsync();
		}

		private async Task<OfficeSuite.TagManager.Trial.TrialConfiguration> GetTrialConfiguration()
		{
			var downloader = new OfficeSuite.TagManager.Trial.WpfPdfExtraTrialConfigurationDownloader(AppConfiguration.TagManagerUrl);
			return await downloader.DownloadAsync();
		}

		private async Task<OfficeSuite.TagManager.PersonalPromo.PersonalPromoConfiguration> GetPersonalPromoConfiguration(string containerId)
		{
			var downloader = new OfficeSuite.TagManager.PersonalPromo.WpfPdfExtraPersonalPromoConfigurationDownloader(AppConfiguration.TagManagerUrl);
			return await downloader.DownloadAsync(containerId);
		}

		private async Task<OfficeSuite.TagManager.StartupLogin.StartupLoginConfiguration> GetStartupLoginConfiguration()
		{
			// The raw reply is fetched first and then converted by
			// JsonToStartupLoginConfigConverter.
			var tagManager = new TagManagerApi(AppConfiguration.TagManagerUrl);
			var startupLogin = await tagManager.GetWpfPdfExtraStartupLoginConfiguration();
			var startupLoginConverter = new OfficeSuite.TagManager.StartupLogin.JsonToStartupLoginConfigConverter();
			return startupLoginConverter.Convert(startupLogin);
		}
	}
}
