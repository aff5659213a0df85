/*
 * Immutable settings for a product rating dialog: whether it is on, a view cap, minimum launches,
 * minimum days since first launch, and an optional forced version.
 */
using System;
using System.Runtime.Serialization;

namespace OfficeSuite.TagManager.RateProduct;

[DataContract(Name = "RateProductConfiguration", Namespace = "http://quarefen.com")]
public class RateProductConfiguration
{
    public RateProductConfiguration(
        bool ratingDialogEnabled,
        int maxViews,
        int minNumberOfLaunches,
        int minNumberOfDaysSinceFirstLaunch,
        Version rateDialogForcedVersion)
    {
        this.RatingDialogEnabled = ratingDialogEnabled;
        this.MaxViews = maxViews;
        this.MinNumberOfLaunches = minNumberOfLaunches;
        this.MinNumberOfDaysSinceFirstLaunch = minNumberOfDaysSinceFirstLaunch;
        this.RateDialogForcedVersion = rateDialogForcedVersion;
    }

    /// <summary>
    /// Both store presets carry the same values: enabled, 5 views, 3 launches, 3 days and a null
    /// forced version, so readers of RateDialogForcedVersion must handle null.
    /// </summary>
    public static RateProductConfiguration MicrosoftStoreDefault { get; } = new(
        true,
        5,
        3,
        3,
        null);

    public static RateProductConfiguration AmazonStoreDefault { get; } = new(
        true,
        5,
        3,
        3,
        null);

    public bool RatingDialogEnabled { get; }

    public int MaxViews { get; }

    public int MinNumberOfLaunches { get; }

    public int MinNumberOfDaysSinceFirstLaunch { get; }

    public Version RateDialogForcedVersion { get; }
}
