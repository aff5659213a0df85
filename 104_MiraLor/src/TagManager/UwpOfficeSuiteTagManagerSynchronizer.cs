/*
 * Office Suite synchronizer. It downloads six configuration sections from the tag manager URL,
 * bundles them into one UwpTagManagerConfiguration, records the sync time and API version, and
 * writes the result as XML to PathConstants.TagManagerConfigurationFile. Sections are fetched one
 * after another, and A/B test parameters are refreshed between the first three and the last three.
 * A failed download aborts the sync before the sync info is updated, so the next ShouldSync check
 * asks for it again.
 */
namespace MiraLor.TagManager;

using System;
using System.Threading.Tasks;
using MiraLor.ABTests;
using OfficeSuite.TagManager;
using OfficeSuite.TagManager.Collaboration;
using OfficeSuite.TagManager.GoogleAnalytics;
using OfficeSuite.TagManager.GoPremium;
using OfficeSuite.TagManager.Mail;
using OfficeSuite.TagManager.Monetization;
using OfficeSuite.TagManager.RateProduct;
using QuareFen.Logging;

/// <summary>
/// Represents the class to download and persist Office Suite tag manager configuration in memory until the app is restarted.
/// </summary>
public class UwpOfficeSuiteTagManagerSynchronizer : UwpTagManagerSynchronizerBase
{
    private readonly ABTestsParametersProvider abTestsParametersProvider;

    /// <summary>
    /// Per-product name overriding the base; the PDF Extra synchronizer uses a different one.
    /// </summary>
    protected override string SyncMutexName { get; } = "6F3227A2-0355-41A5-B354-2DAF46542F13 : Office Suite Tag manager sync";

    public UwpOfficeSuiteTagManagerSynchronizer(
        ITagManagerSynchronizationInfo tagManagerSynchronizationInfo, ABTestsParametersProvider abTestsParametersProvider)
        : base(TimeSpan.FromMinutes(AppConfiguration.SyncTagManagerInMinutes).TotalMilliseconds, tagManagerSynchronizationInfo)
    {
        this.abTestsParametersProvider = abTestsParametersProvider;
    }

    protected override async Task SyncAsync()
    {
        try
        {
            Log.WriteRelease(nameof(UwpOfficeSuiteTagManagerSynchronizer), "Tag manager synchronization started.");

            // Each initializer is awaited in order; since GetConfigurationOrNull rethrows, the
            // first failure skips the remaining downloads.
            UwpTagManagerConfiguration tagManagerConfiguration = new UwpTagManagerConfiguration
            {
                UwpGoPremiumConfiguration = await GetConfigurationOrNull(GetUwpGoPremiumConfiguration),
                RateProductConfiguration = await GetConfigurationOrNull(GetRateProductConfiguration),
                MonetizationConfiguration = await GetConfigurationOrNull(GetMonetizationConfiguration),
            };

            // Exceptions from the A/B parameter refresh are caught by the outer handler and abort
            // the sync the same way.
            await abTestsParametersProvider.Provide();

            tagManagerConfiguration.MailTranslationsConfiguration =
                await GetConfigurationOrNull(GetMailTranslationsConfiguration);
            tagManagerConfiguration.AutoSaveConfiguration = await GetConfigurationOrNull(GetAutosaveConfiguration);
            tagManagerConfiguration.GoogleAnalyticsConfiguration =
                await GetConfigurationOrNull(GetGoogleAnalyticsConfiguration);

            // Sync info is updated before saving, so a failed save still counts as a completed
            // sync until the interval passes or the version rises.
            tagManagerSynchronizationInfo.LastSynchronizationUtc = DateTime.UtcNow;
            tagManagerSynchronizationInfo.TagManagerVersion = tagManager.GetVersion();

            try
            {
                TagManagerXmlSerializer<UwpTagManagerConfiguration> tagManagerStore =
                    new TagManagerXmlSerializer<UwpTagManagerConfiguration>(PathConstants.TagManagerConfigurationFile);
                tagManagerStore.Save(tagManagerConfiguration);

                Log.WriteRelease(nameof(UwpOfficeSuiteTagManagerSynchronizer), "Tag manager synchronization finished successfully.");
            }
            catch (Exception ex)
            {
                Log.WriteRelease(
                    nameof(UwpOfficeSuiteTagManagerSynchronizer), "Failed to save tag manager configuration. {0}", ex);
            }
        }
        catch (Exception ex)
        {
            // Download failures end here, so Start and timer ticks see no exception from this
            // method.
            Log.WriteRelease(nameof(UwpOfficeSuiteTagManagerSynchronizer), "Failed to download tag manager configuration. {0}", ex);
        }
    }

    private async Task<GoogleAnalyticsConfiguration> GetGoogleAnalyticsConfiguration()
    {
        // Each helper creates its own TagManagerApi instead of using the base class's tagManager
        // field.
        TagManagerApi tagManager = new TagManagerApi(AppConfiguration.TagManagerUrl);
        GoogleAnalyticsJsonConfig googleAnalyticsJson = await tagManager.GetUwpOfficeGoogleAnalyticsConfiguration();
        return new JsonToGoogleAnalyticsConfigConverter().Convert(googleAnalyticsJson);
    }

    private async Task<GoPremiumConfiguration> GetUwpGoPremiumConfiguration()
    {
        UwpGoPremiumConfigurationDownloader uwpGoPremiumConfigurationDownloader = new UwpGoPremiumConfigurationDownloader(AppConfiguration.TagManagerUrl);
        return await uwpGoPremiumConfigurationDownloader.DownloadAsync();
    }

    private async Task<RateProductConfiguration> GetRateProductConfiguration()
    {
        MicrosoftStoreRateProductConfigurationDownloader downloader = new MicrosoftStoreRateProductConfigurationDownloader(AppConfiguration.TagManagerUrl);
        return await downloader.DownloadAsync();
    }

    private async Task<MonetizationConfiguration> GetMonetizationConfiguration()
    {
        UwpMonetizationConfigurationDownloader uwpMonetizationConfigurationDownloader = new UwpMonetizationConfigurationDownloader(AppConfiguration.TagManagerUrl);
        return await uwpMonetizationConfigurationDownloader.DownloadAsync();
    }

    private async Task<MailTranslationsConfiguration> GetMailTranslationsConfiguration()
    {
        TagManagerApi tagManager = new TagManagerApi(AppConfiguration.TagManagerUrl);
        MailTranslationsJsonConfig mailTranslationsJsonConfig =
            await tagManager.GetUwpMailTranslationsConfiguration();
        return new JsonToMailTranslationsConfigConverter().Convert(mailTranslationsJsonConfig);
    }

    private async Task<AutoSaveConfiguration> GetAutosaveConfiguration()
    {
        TagManagerApi tagManager = new TagManagerApi(AppConfiguration.TagManagerUrl);

        var permileProvider = new PermileProvider();
        // The PermileProvider value is fetched first and passed to the autosave request.
        var permile = await permileProvider.ProvideAsync();

        var autoSaveConfigJson =
            await tagManager.GetUwpOfficeSuiteAutoSaveConfiguration(permile);

        return new JsonToAutoSaveConfigConverter().Convert(autoSaveConfigJson);
    }
}
