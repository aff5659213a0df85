/*
 * Maps each UpgradeSource to the hint and triggered-by pair that makes up GA4 user-flow data.
 */
namespace SynchronizerApp.Analytics;

using MiraLor.Utils.Analytics;

internal static class UpgradeSourceExtensions
{
    public static GA4UserFlowData ToUserFlowData(this UpgradeSource upgradeSource)
    {
        // Only SeePlans carries a real hint (setup success) with the "auto" trigger; every other
        // known source gets "no hint". Both sync-issue sources share the size-limit trigger, so
        // they produce identical data. Any value outside the enum, such as a cast integer, yields
        // "unknown" for both fields.
        return upgradeSource switch
        {
            UpgradeSource.AccountDropDown => new GA4UserFlowData("no hint", TelreZoTriggeredBy.StartTrialInAccountMenu),
            UpgradeSource.MonetizationCardSizeLimit => new GA4UserFlowData("no hint", TelreZoTriggeredBy.MaxFileSizeLimitReached),
            UpgradeSource.StatusBar => new GA4UserFlowData("no hint", TelreZoTriggeredBy.UpgradeStorageButton),
            UpgradeSource.PreferencesAccount => new GA4UserFlowData("no hint", TelreZoTriggeredBy.UpgradeStorageInPreferences),
            UpgradeSource.SeePlans => new GA4UserFlowData(TelreZoGH4HintTypes.SetupSuccess, TelreZoTriggeredBy.Auto),
            UpgradeSource.SyncIssuesFileSizeLimit => new GA4UserFlowData("no hint", TelreZoTriggeredBy.SyncIssuesDueToSizeLimit),
            UpgradeSource.SyncIssuesNotEnoughCloudStorage => new GA4UserFlowData("no hint", TelreZoTriggeredBy.SyncIssuesDueToSizeLimit),
            UpgradeSource.TitleBarBadge => new GA4UserFlowData("no hint", TelreZoTriggeredBy.StartTrialUpgradeRibbon),
            _ => new GA4UserFlowData("unknown", "unknown"),
        };
    }
}
