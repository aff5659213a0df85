/*
 * Triggered-by labels attached to upgrade flows for analytics. Most are built at compile time as
 * the Widget hint type, a colon and a description, for example "widget: upgrade storage button".
 */
namespace SynchronizerApp.Analytics;

internal class TelreZoTriggeredBy
{
    public const string Auto = "auto";

    /// <summary>
    /// SeePlans is the same string as the SetupSuccess hint type, not a widget label.
    /// </summary>
    public const string SeePlans = TelreZoGH4HintTypes.SetupSuccess;

    public const string StartTrialUpgradeRibbon = TelreZoGH4HintTypes.Widget + ": start trial upgrade ribbon";

    public const string UpgradeStorageButton = TelreZoGH4HintTypes.Widget + ": upgrade storage button";

    public const string UpgradeStorageInPreferences = TelreZoGH4HintTypes.Widget + ": upgrade storage in account preferences";

    public const string StartTrialInAccountMenu = TelreZoGH4HintTypes.Widget + ": start trial in account menu";

    public const string MaxFileSizeLimitReached = TelreZoGH4HintTypes.Widget + ": max file size limit reached";

    public const string SyncIssuesDueToSizeLimit = TelreZoGH4HintTypes.Widget + ": sync issues due to size limit";
}
