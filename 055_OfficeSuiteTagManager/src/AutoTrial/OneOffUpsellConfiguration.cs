namespace OfficeSuite.TagManager.AutoTrial;

/// <summary>
/// Configuration used for the One Off Upsell.
/// </summary>
public class OneOffUpsellConfiguration
{
    /// <summary>
    /// This is used both as the constructor default and by Default, so changing it changes both.
    /// </summary>
    public const int DefaultFullPriceDays = 2;

    /// <summary>
    /// Initializes a new instance of the <see cref="OneOffUpsellConfiguration"/> class.
    /// </summary>
    /// <param name="isEnabled">If the feature is enabled.</param>
    /// <param name="trialInApp">InApp Free trial for a feature.</param>
    /// <param name="oneOffInApp">InApp subscription for a feature.</param>
    /// <param name="addOnInApp">In App free trial for a product.</param>
    /// <param name="fullPriceDays">After how many days since installation the user will see the product at full price.</param>
    public OneOffUpsellConfiguration(
        bool isEnabled,
        string trialInApp,
        string oneOffInApp,
        string addOnInApp,
        int fullPriceDays = DefaultFullPriceDays)
    {
        IsEnabled = isEnabled;
        TrialInApp = trialInApp;
        OneOffInApp = oneOffInApp;
        AddOnInApp = addOnInApp;
        FullPriceDays = fullPriceDays;
    }

    public bool IsEnabled { get; }

    public string TrialInApp { get; }

    public string OneOffInApp { get; }

    public string AddOnInApp { get; }

    public int FullPriceDays { get; }

    /// <summary>
    /// Default is disabled, has empty in-app ids and uses the default two full-price days.
    /// </summary>
    public static OneOffUpsellConfiguration Default { get; }
        = new(false, string.Empty, string.Empty, string.Empty, DefaultFullPriceDays);
}
