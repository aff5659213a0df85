/*
 * Immutable settings for a survey shown during use. It holds a switch, minimum launches, minimum
 * days since first launch, separate premium and free links, a close-click cap with its timeout in
 * days, a survey version and a force switch. The unsigned types rule out negative values. Default
 * and MicrosoftStoreDefault carry identical values: disabled, 3 launches, 3 days, 3 close clicks,
 * a 5-day timeout, version 1, with forcing on.
 */
namespace OfficeSuite.TagManager.SurveyDuringUsage;

public class SurveyDuringUsageConfiguration
{
    /// <summary>
    /// In the parameter list surveyVersion comes before forceSurvey, so positional callers must
    /// keep that order.
    /// </summary>
    public SurveyDuringUsageConfiguration(
        bool isEnabled,
        uint minNumberOfLaunches,
        uint minNumberOfDaysSinceFirstLaunch,
        string surveyPremiumLink,
        string surveyFreeLink,
        uint maxCloseClickCount,
        uint closeClickTimeoutInDays,
        uint surveyVersion,
        bool forceSurvey)
    {
        this.IsEnabled = isEnabled;
        this.MinNumberOfLaunches = minNumberOfLaunches;
        this.MinNumberOfDaysSinceFirstLaunch = minNumberOfDaysSinceFirstLaunch;
        this.SurveyPremiumLink = surveyPremiumLink;
        this.SurveyFreeLink = surveyFreeLink;
        this.MaxCloseClickCount = maxCloseClickCount;
        this.CloseClickTimeoutInDays = closeClickTimeoutInDays;
        this.ForceSurvey = forceSurvey;
        this.SurveyVersion = surveyVersion;
    }

    public static SurveyDuringUsageConfiguration Default { get; } = new(
        false,
        3,
        3,
        "https://research.potentia-insight.co.uk/survey/selfserve/53b/241168?list=99&product=1&operating=2&stype=2",
        "https://research.potentia-insight.co.uk/survey/selfserve/53b/241168?list=99&product=1&operating=2&stype=1",
        3,
        5,
        1,
        true);

    public static SurveyDuringUsageConfiguration MicrosoftStoreDefault { get; } = new(
        false,
        3,
        3,
        "https://research.potentia-insight.co.uk/survey/selfserve/53b/241168?list=99&product=1&operating=2&stype=2",
        "https://research.potentia-insight.co.uk/survey/selfserve/53b/241168?list=99&product=1&operating=2&stype=1",
        3,
        5,
        1,
        true);

    public bool IsEnabled { get; }

    public bool ForceSurvey { get; }

    public uint MinNumberOfLaunches { get; }

    public uint MinNumberOfDaysSinceFirstLaunch { get; }

    public uint MaxCloseClickCount { get; }

    public uint CloseClickTimeoutInDays { get; }

    public uint SurveyVersion { get; }

    public string SurveyPremiumLink { get; }

    public string SurveyFreeLink { get; }
}
