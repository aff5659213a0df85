/*
 * Immutable rate-us settings for store builds: a switch, a customer type, an optional forced
 * version, a delay in days, a negative-feedback URL and a launch count, all stored without
 * validation. Both presets are disabled for all customers, with no forced version and zero delay
 * and launches. They differ only in the URL.
 */
using System;

namespace OfficeSuite.TagManager.RateUs;

public class StoreRateUsConfiguration
{
    public StoreRateUsConfiguration(bool isEnabled, CustomerType customerType, Version rateForcedVersion, int delayInDays, string rateUsNegativeUrl, int productLaunches)
    {
        this.IsEnabled = isEnabled;
        this.CustomerType = customerType;
        this.RateForcedVersion = rateForcedVersion;
        this.DelayInDays = delayInDays;
        this.RateUsNegativeUrl = rateUsNegativeUrl;
        this.ProductLaunches = productLaunches;
    }

    /// <summary>
    /// Expression-bodied, like AmazontStoreDefault, so every access creates a new instance.
    /// </summary>
    public static StoreRateUsConfiguration MicrosoftStoreDefault => new(
        false,
        CustomerType.All,
        null,
        0,
        "https://www.surveymonkey.com/r/85KVQNX",
        0);

    public static StoreRateUsConfiguration AmazontStoreDefault => new(
        false,
        CustomerType.All,
        null,
        0,
        "https://www.surveymonkey.com/r/85LHWT2",
        0);

    public bool IsEnabled { get; }

    public CustomerType CustomerType { get; }

    public Version RateForcedVersion { get; }

    public int DelayInDays { get; }

    public string RateUsNegativeUrl { get; }

    public int ProductLaunches { get; }
}
