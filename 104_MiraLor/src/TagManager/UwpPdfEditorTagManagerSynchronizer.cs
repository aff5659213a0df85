/*
 * PDF Extra counterpart of the Office Suite synchronizer. It downloads three sections: go-premium,
 * in-app product ids and Google Analytics. It then refreshes A/B test parameters, records the sync
 * time and version, and saves the bundle to PathConstants.PdfExtraTagManagerConfigurationFile.
 * Download failures are logged and abort the sync before the sync info changes; a save failure is
 * logged after it has changed.
 */
namespace MiraLor.TagManager;

using System;
using System.Threading.Tasks;
using MiraLor.ABTests;
using QuareFen.Logging;
using OfficeSuite.TagManager;
using OfficeSuite.TagManager.PDFExtra;
using OfficeSuite.TagManager.GoogleAnalytics;
using OfficeSuite.TagManager.GoPremium;

/// <summary>
/// Represents the class to download and persist Pdf editor tag manager configuration in memory until the app is restarted.
/// </summary>
public class UwpPdfEditorTagManagerSynchronizer : UwpTagManagerSynchronizerBase
{
    private readonly ABTestsParametersProvider abTestsParametersProvider;

    /// <summary>
    /// Differs from the Office Suite synchronizer's name, so the two products get separate sync
    /// names.
    /// </summary>
    protected override string SyncMutexName { get; } = "BE6D0DE8-0CAD-4237-BB90-6F39DBCD11A5 : PDF Extra Tag manager sync";

    public UwpPdfEditorTagManagerSynchronizer(
        ITagManagerSynchronizationInfo tagManagerSynchronizationInfo, ABTestsParametersProvider abTestsParametersProvider)
        : base(TimeSpan.FromMinutes(AppConfiguration.SyncTagManagerInMinutes).TotalMilliseconds, tagManagerSynchronizationInfo)
    {
        this.abTestsParametersProvider = abTestsParametersProvider;
    }

    protected override async Task SyncAsync()
    {
        try
        {
            Log.WriteRelease(nameof(UwpPdfEditorTagManagerSynchronizer), "Uwp Pdf Extra Tag manager synchronization started.");

            // Sections are awaited in order, and the first rethrown failure skips the rest.
            UwpPdfExtraTagManagerConfiguration tagManagerConfiguration = new UwpPdfExtraTagManagerConfiguration
            {
                UwpGoPremiumConfiguration = await GetConfigurationOrNull(GetUwpPdfExtraGoPremiumConfiguration),
                InApps = await GetConfigurationOrNull(GetUwpPdfExtraInAppstConfiguration),
                GoogleAnalyticsConfiguration = await GetConfigurationOrNull(GetGoogleAnalyticsConfiguration),
            };

            await abTestsParametersProvider.Provide();

            // Set before the save, so a failed save still postpones the next sync by the full
            // interval unless the version rises.
            tagManagerSynchronizationInfo.LastSynchronizationUtc = DateTime.UtcNow;
            tagManagerSynchronizationInfo.TagManagerVersion = tagManager.GetVersion();

            try
            {
                TagManagerXmlSerializer<UwpPdfExtraTagManagerConfiguration> tagManagerStore =
                    new TagManagerXmlSerializer<UwpPdfExtraTagManagerConfiguration>(PathConstants.PdfExtraTagManagerConfigurationFile);
                tagManagerStore.Save(tagManagerConfiguration);

                Log.WriteRelease(nameof(UwpPdfEditorTagManagerSynchronizer), "Uwp Pdf Extra Tag manager synchronization finished successfully.");
            }
            catch (Exception ex)
            {
                Log.WriteRelease(
                    nameof(UwpPdfEditorTagManagerSynchronizer), "Failed to save Uwp Pdf Extra tag manager configuration. {0}", ex);
            }
        }
        catch (Exception ex)
        {
            // Catches download and A/B refresh failures, so SyncAsync does not throw to Start or
            // the timer.
            Log.WriteRelease(nameof(UwpPdfEditorTagManagerSynchronizer), "Failed to download tag manager configuration. {0}", ex);
        }
    }

    private async Task<GoogleAnalyticsConfiguration> GetGoogleAnalyticsConfiguration()
    {
        TagManagerApi tagManager = new TagManagerApi(AppConfiguration.TagManagerUrl);
        GoogleAnalyticsJsonConfig googleAnalyticsJson = await tagManager.GetUwpPdfExtraGoogleAnalyticsConfiguration();
        return new JsonToGoogleAnalyticsConfigConverter().Convert(googleAnalyticsJson);
    }

    private async Task<GoPremiumConfiguration> GetUwpPdfExtraGoPremiumConfiguration()
    {
        UwpPdfExtraGoPremiumConfigurationDownloader uwpPdfExtraGoPremiumConfigurationDownloader =
            new UwpPdfExtraGoPremiumConfigurationDownloader(AppConfiguration.TagManagerUrl);
        return await uwpPdfExtraGoPremiumConfigurationDownloader.DownloadAsync();
    }

    private async Task<UwpPdfExtraInAppsConfig> GetUwpPdfExtraInAppstConfiguration()
    {
        TagManagerApi tagManager = new TagManagerApi(AppConfiguration.TagManagerUrl);
        // A null JSON result would fail on the property reads below; GetConfigurationOrNull logs
        // that and rethrows, aborting the sync.
        UwpPdfExtraInAppsJsonConfig uwpPdfExtraInAppsJson = await tagManager.GetUWPPDFExtraInAppsConfiguration();

        // The four in-app identifiers are copied field by field from the JSON model into the
        // stored configuration type.
        return new UwpPdfExtraInAppsConfig
        {
            TeamInApp = uwpPdfExtraInAppsJson.TeamInApp,
            PersonalInApp = uwpPdfExtraInAppsJson.PersonalInApp,
            OneOffInApp = uwpPdfExtraInAppsJson.OneOffInApp,
            UltimateInApp = uwpPdfExtraInAppsJson.UltimateInApp,
        };
    }
}
