/*
 * Entry points from which an upgrade can start; ToUserFlowData turns each into analytics labels.
 */
namespace SynchronizerApp.Analytics;

public enum UpgradeSource
{
    TitleBarBadge,
    AccountDropDown,
    PreferencesAccount,
    StatusBar,
    MonetizationCardSizeLimit,
    SeePlans,
    SyncIssuesFileSizeLimit,
    SyncIssuesNotEnoughCloudStorage
}
