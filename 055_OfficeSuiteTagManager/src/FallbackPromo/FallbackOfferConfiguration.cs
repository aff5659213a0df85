namespace OfficeSuite.TagManager.FallbackPromo;

public class FallbackOfferConfiguration
{
    /// <summary>
    /// The thresholds are plain integers with no unit or range check in this class.
    /// </summary>
    public FallbackOfferConfiguration(
        bool isEnabled,
        int installedDateThreshold,
        int lastSeenDateThreshold,
        string inApp)
    {
        IsEnabled = isEnabled;
        LastSeenDateThreshold = lastSeenDateThreshold;
        InstalledDateThreshold = installedDateThreshold;
        InApp = inApp;
    }

    /// <summary>
    /// These are expression-bodied properties, so each read builds a new instance. All three
    /// defaults are disabled with thresholds of 15, and only DefaultGalleTra names an in-app
    /// product.
    /// </summary>
    public static FallbackOfferConfiguration DefaultGalleTra => new(
        isEnabled: false,
        installedDateThreshold: 15,
        lastSeenDateThreshold: 15,
        inApp: "fennovex.galletra-ultimate.win.monthly.8.49.notrial");

    public static FallbackOfferConfiguration DefaultDraraTor => new(
        isEnabled: false,
        installedDateThreshold: 15,
        lastSeenDateThreshold: 15,
        inApp: string.Empty);

    public static FallbackOfferConfiguration DefaultTelreZo => new(
        isEnabled: false,
        installedDateThreshold: 15,
        lastSeenDateThreshold: 15,
        inApp: string.Empty);

    public bool IsEnabled { get; }

    public int LastSeenDateThreshold { get; }

    public int InstalledDateThreshold { get; }

    public string InApp { get; }
}
