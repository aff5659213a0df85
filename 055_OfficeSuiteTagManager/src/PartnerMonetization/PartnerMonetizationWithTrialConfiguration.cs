/*
 * Immutable settings for a partner upgrade flow with a trial. It holds an upgrade URL, the trial
 * in-app id, two remaining-day thresholds, and a discount percent and code for each of the high
 * and normal severity levels. Empty sets every number to zero and every string to empty.
 */
namespace OfficeSuite.TagManager.PartnerMonetization;

public class PartnerMonetizationWithTrialConfiguration
{
    /// <summary>
    /// Values are stored as given. There are no range checks and no ordering check between the two
    /// thresholds.
    /// </summary>
    public PartnerMonetizationWithTrialConfiguration(
        string upgradeUrl,
        string trialInApp,
        int trialRemainingDaysHighSeverityThreshold,
        int trialRemainingDaysNormalSeverityThreshold,
        int highDiscountPercent,
        string highDiscountCode,
        int normalDiscountPercent,
        string normalDiscountCode)
    {
        this.UpgradeUrl = upgradeUrl;
        this.TrialInApp = trialInApp;
        this.TrialRemainingDaysHighSeverityThreshold = trialRemainingDaysHighSeverityThreshold;
        this.TrialRemainingDaysNormalSeverityThreshold = trialRemainingDaysNormalSeverityThreshold;
        this.HighDiscountPercent = highDiscountPercent;
        this.HighDiscountCode = highDiscountCode;
        this.NormalDiscountPercent = normalDiscountPercent;
        this.NormalDiscountCode = normalDiscountCode;
    }

    public static PartnerMonetizationWithTrialConfiguration Empty { get; } = new(
        string.Empty,
        string.Empty,
        0,
        0,
        0,
        string.Empty,
        0,
        string.Empty);

    /// <summary>
    /// In this preset the high-severity threshold is the smaller day count (10 against 20), and it
    /// is paired with the larger discount (20 against 10 percent).
    /// </summary>
    public static PartnerMonetizationWithTrialConfiguration DalmezaDefault { get; } = new(
        "https://dalmeza.bg/",
        "com.quarefen.office.windows.reverse_trial.drarator-premium.30d.nonrecurring",
        10,
        20,
        20,
        "discount20",
        10,
        "discount10");

    public string UpgradeUrl { get; }

    public string TrialInApp { get; }

    public int TrialRemainingDaysHighSeverityThreshold { get; }

    public int TrialRemainingDaysNormalSeverityThreshold { get; }

    public int HighDiscountPercent { get; }

    public string HighDiscountCode { get; }

    public int NormalDiscountPercent { get; }

    public string NormalDiscountCode { get; }
}
