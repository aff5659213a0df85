/*
 * Immutable rate-us prompt settings whose constructor cleans its inputs. An undefined review
 * provider falls back to OfficeHappyFlow, channel URLs are trimmed or blanked, and out-of-range
 * day and count settings revert to the constants below. The channel-specific flags are derived
 * from the cleaned URLs unless they are passed explicitly. Default builds a fresh instance on each
 * access, while OfficeHappyFlowDefault is created once.
 */
using System;

namespace OfficeSuite.TagManager.RateUs;

public class RateUsConfiguration
{
    /// <summary>
    /// The optional parameters default to the constants declared below, which is why those
    /// constants must stay const.
    /// </summary>
    public RateUsConfiguration(
        bool isEnabled,
        CustomerType customerType,
        int surveyVersion,
        int delayInDays,
        string rateUsNegativeUrl,
        ReviewProvider reviewProvider,
        string rateUsPositiveAnonymousUrl,
        int productLaunches,
        int doNotShowAfterCloseDays = DoNotShowAfterCloseDaysDefaultValue,
        int doNotShowAfterPositiveRateDays = DoNotShowAfterPositiveRateDaysDefaultValue,
        int doNotShowAfterNegativeRateDays = DoNotShowAfterNegativeRateDaysDefaultValue,
        int showAfterSavedDocumentsCount = ShowAfterSavedDocumentsCountDefaultValue,
        int showAfterOpenedDocumentsCount = ShowAfterOpenedDocumentsCountDefaultValue,
        int showAfterOpenedDocumentInactivitySeconds = ShowAfterOpenedDocumentInactivitySecondsDefaultValue,
        string rateUsNegativeUrlWpf = null,
        string rateUsNegativeUrlUwp = null,
        string rateUsNegativeUrlAmazon = null,
        string rateUsPositiveAnonymousUrlWpf = null,
        bool? hasChannelSpecificRateUsNegativeUrlUwp = null,
        bool? hasChannelSpecificRateUsNegativeUrlAmazon = null)
    {
        this.IsEnabled = isEnabled;
        this.CustomerType = customerType;
        this.SurveyVersion = surveyVersion;
        this.DelayInDays = delayInDays;
        // RateUsNegativeUrl is stored as given. The channel URLs below go through NormalizeUrl
        // instead.
        this.RateUsNegativeUrl = rateUsNegativeUrl;
        // Enum.IsDefined catches values cast from out-of-range integers, and such a value becomes
        // ReviewProvider.OfficeHappyFlow.
        this.ReviewProvider = Enum.IsDefined(typeof(ReviewProvider), reviewProvider)
            ? reviewProvider
            : ReviewProvider.OfficeHappyFlow;
        this.RateUsPositiveAnonymousUrl = NormalizeUrl(rateUsPositiveAnonymousUrl);
        this.RateUsNegativeUrlWpf = NormalizeUrl(rateUsNegativeUrlWpf);
        this.RateUsNegativeUrlUwp = NormalizeUrl(rateUsNegativeUrlUwp);
        this.RateUsNegativeUrlAmazon = NormalizeUrl(rateUsNegativeUrlAmazon);
        // An explicit flag wins. When the flag is null, it is true only if the cleaned UWP URL is
        // non-empty, so an invalid URL gives false. The Amazon flag below follows the same rule.
        this.HasChannelSpecificRateUsNegativeUrlUwp =
            hasChannelSpecificRateUsNegativeUrlUwp
            ?? !string.IsNullOrEmpty(this.RateUsNegativeUrlUwp);
        this.HasChannelSpecificRateUsNegativeUrlAmazon =
            hasChannelSpecificRateUsNegativeUrlAmazon
            ?? !string.IsNullOrEmpty(this.RateUsNegativeUrlAmazon);
        // This must run after RateUsPositiveAnonymousUrl is set. An invalid WPF URL falls back to
        // that already cleaned value, which may itself be empty.
        this.RateUsPositiveAnonymousUrlWpf = HttpUrlHelper.IsValidHttpUrl(rateUsPositiveAnonymousUrlWpf)
            ? rateUsPositiveAnonymousUrlWpf.Trim()
            : RateUsPositiveAnonymousUrl;
        this.ProductLaunches = productLaunches;
        // The three day settings accept 0 but replace negatives with their defaults. Example: a
        // close-days value of -1 becomes 2, and 0 stays 0.
        this.DoNotShowAfterCloseDays = doNotShowAfterCloseDays >= 0
            ? doNotShowAfterCloseDays
            : DoNotShowAfterCloseDaysDefaultValue;
        this.DoNotShowAfterPositiveRateDays = doNotShowAfterPositiveRateDays >= 0
            ? doNotShowAfterPositiveRateDays
            : DoNotShowAfterPositiveRateDaysDefaultValue;
        this.DoNotShowAfterNegativeRateDays = doNotShowAfterNegativeRateDays >= 0
            ? doNotShowAfterNegativeRateDays
            : DoNotShowAfterNegativeRateDaysDefaultValue;
        // Count and seconds settings need at least 1. Example: 0 saved documents becomes 1, and 0
        // inactivity seconds becomes 30.
        this.ShowAfterSavedDocumentsCount = showAfterSavedDocumentsCount > 0
            ? showAfterSavedDocumentsCount
            : ShowAfterSavedDocumentsCountDefaultValue;
        this.ShowAfterOpenedDocumentsCount = showAfterOpenedDocumentsCount > 0
            ? showAfterOpenedDocumentsCount
            : ShowAfterOpenedDocumentsCountDefaultValue;
        this.ShowAfterOpenedDocumentInactivitySeconds = showAfterOpenedDocumentInactivitySeconds > 0
            ? showAfterOpenedDocumentInactivitySeconds
            : ShowAfterOpenedDocumentInactivitySecondsDefaultValue;
    }

    const string DefaultG2ReviewUrl =
        "https://www.g2.com/products/drarator/review_modalities/new?source_type=stale_reviews_callout";
    const string OfficeHappyFlowNegativeUrlDefaultValue = "https://www.surveymonkey.com/r/RJM7DMK";
    const int DoNotShowAfterCloseDaysDefaultValue = 2;
    const int DoNotShowAfterPositiveRateDaysDefaultValue = 999;
    const int DoNotShowAfterNegativeRateDaysDefaultValue = 60;
    const int ShowAfterSavedDocumentsCountDefaultValue = 1;
    const int ShowAfterOpenedDocumentsCountDefaultValue = 5;
    const int ShowAfterOpenedDocumentInactivitySecondsDefaultValue = 30;

    /// <summary>
    /// This property is expression-bodied, so each read builds a new instance. It passes every
    /// numeric default explicitly and leaves the channel-specific URLs at their null defaults.
    /// </summary>
    public static RateUsConfiguration Default => new(
        false,
        CustomerType.All,
        0,
        0,
        string.Empty,
        ReviewProvider.G2,
        DefaultG2ReviewUrl,
        0,
        DoNotShowAfterCloseDaysDefaultValue,
        DoNotShowAfterPositiveRateDaysDefaultValue,
        DoNotShowAfterNegativeRateDaysDefaultValue,
        ShowAfterSavedDocumentsCountDefaultValue,
        ShowAfterOpenedDocumentsCountDefaultValue,
        ShowAfterOpenedDocumentInactivitySecondsDefaultValue);

    /// <summary>
    /// Built once. It puts the same negative URL in the generic field and the WPF field, but only
    /// the WPF copy goes through NormalizeUrl. The numeric settings take the constant defaults.
    /// </summary>
    public static RateUsConfiguration OfficeHappyFlowDefault { get; } = new(
        false,
        CustomerType.All,
        0,
        0,
        OfficeHappyFlowNegativeUrlDefaultValue,
        ReviewProvider.G2,
        DefaultG2ReviewUrl,
        0,
        rateUsNegativeUrlWpf: OfficeHappyFlowNegativeUrlDefaultValue);

    public bool IsEnabled { get; }

    public CustomerType CustomerType { get; }

    public int SurveyVersion { get; }

    public int DelayInDays { get; }

    public string RateUsNegativeUrl { get; }

    public ReviewProvider ReviewProvider { get; }

    public string RateUsPositiveAnonymousUrl { get; }

    public string RateUsNegativeUrlWpf { get; }

    public string RateUsNegativeUrlUwp { get; }

    public string RateUsNegativeUrlAmazon { get; }

    public bool HasChannelSpecificRateUsNegativeUrlUwp { get; }

    public bool HasChannelSpecificRateUsNegativeUrlAmazon { get; }

    public string RateUsPositiveAnonymousUrlWpf { get; }

    public int ProductLaunches { get; }

    public int DoNotShowAfterCloseDays { get; }

    public int DoNotShowAfterPositiveRateDays { get; }

    public int DoNotShowAfterNegativeRateDays { get; }

    public int ShowAfterSavedDocumentsCount { get; }

    public int ShowAfterOpenedDocumentsCount { get; }

    public int ShowAfterOpenedDocumentInactivitySeconds { get; }

    /// <summary>
    /// Both presets fail this check because ProductLaunches and SurveyVersion are 0 in each. Their
    /// DelayInDays of 0 passes, since only negative values fail.
    /// </summary>
    public bool HasValidAutomaticEligibility =>
        this.IsEnabled
        && Enum.IsDefined(typeof(CustomerType), this.CustomerType)
        && this.DelayInDays >= 0
        && this.ProductLaunches > 0
        && this.SurveyVersion > 0;

    /// <summary>
    /// Anything HttpUrlHelper rejects becomes an empty string; anything it accepts has surrounding
    /// whitespace trimmed.
    /// </summary>
    static string NormalizeUrl(string url)
    {
        if (!HttpUrlHelper.IsValidHttpUrl(url))
        {
            return string.Empty;
        }

        return url.Trim();
    }
}
