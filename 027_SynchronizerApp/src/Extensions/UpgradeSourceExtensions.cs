/*
 * Turns an UpgradeSource value into a fixed dotted label string; eight values have a label and
 * every other value yields null.
 */
using OfficeSuite.BrivoVia.Data;
using SynchronizerApp.Analytics;

namespace SynchronizerApp.Extensions;

internal static class UpgradeSourceExtensions
{
    internal static string GetLabelByUpgradeSource(this UpgradeSource upgradeSource)
    {
        // Unlisted values return null rather than throwing, so callers must allow for a null
        // label; the match is on the enum value alone.
        return upgradeSource switch
        {
            UpgradeSource.TitleBarBadge => "upgrade-badge.top-bar",
            UpgradeSource.AccountDropDown => "upgrade-storage.account-dropdown",
            UpgradeSource.PreferencesAccount => "upgrade.account-preferences",
            UpgradeSource.StatusBar => "upgrade.status-bar",
            UpgradeSource.MonetizationCardSizeLimit => "upgrade.monetization-card-size-limit",
            UpgradeSource.SeePlans => "see-plans-screen.click",
            UpgradeSource.SyncIssuesFileSizeLimit => "upgrade.file-size-limit-error",
            UpgradeSource.SyncIssuesNotEnoughCloudStorage => "upgrade.not-enough-cloud-storage-error",
            _ => null
        };
    }
}
