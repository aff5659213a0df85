/*
 * Fixed string values naming web upgrade flows; callers compare or send these exact strings.
 */
namespace MiraLor.BrivoVia.Upgrade;

public static class WebFlowConstants
{
    public const string Regular = "regular";
    public const string Fallback = "fb";
    public const string WinBack = "extend";
    public const string Upgrade = "upgrade";
    public const string UpgradePlan = "upgrade_plan";

    /// <summary>
    /// Trial flows with the no_cc suffix, for starting a trial and for upgrading during or after
    /// it.
    /// </summary>
    public const string StartTrialNoCc = "start_trial_no_cc";
    public const string UpgradeDuringTrialNoCc = "upgrade_during_trial_no_cc";
    public const string UpgradeAfterTrialNoCc = "upgrade_after_trial_no_cc";
}
