/*
 * Plan lists for purchase screens: the primary in-app ids, optional alternative ids with a switch
 * to enable them, and a discount code. Two shared presets, Default and WinbackDefault, both keep
 * alternatives off and the discount code empty. Every list in both presets ends with the same
 * one-off id.
 */
using System.Collections.Generic;

namespace OfficeSuite.TagManager.MultiplePlans;

public class MultiplePlansConfiguration
{
    /// <summary>
    /// Static fields and static property initializers run in text order. These arrays must stay
    /// above Default and WinbackDefault, or those presets would be built over null. The constants
    /// the arrays use are compile-time values and can sit anywhere.
    /// </summary>
    private static readonly string[] primaryInApps = new[]
    {
        "fennovex.drarator-premium.win.yearly.49.99.7d.trial",
        "fennovex.drarator-multiuser.win.yearly.59.88.7d.trial",
        OneOffInAppDefault,
    };

    private static readonly string[] alternativeInApps = new[]
    {
        AlternativeInApp1Default,
        AlternativeInApp2Default,
        OneOffInAppDefault,
    };

    private static readonly string[] winbackInApps = new[]
    {
        "fennovex.drarator-premium.win.yearly.51.24.1y.intro.35.88",
        "fennovex.drarator-multiuser.win.yearly.59.88.1y.intro.41.88",
        OneOffInAppDefault,
    };

    private static readonly string[] winbackAlternativeInApps = new[]
    {
        AlternativeInApp1Default,
        AlternativeInApp2Default,
        OneOffInAppDefault,
    };

    private const string OneOffInAppDefault = "fennovex.drarator-desktop.win.oneoff.99.99";
    private const string AlternativeInApp1Default = "fennovex.drarator-premium.win.monthly.7.99.7d.trial";
    private const string AlternativeInApp2Default = "fennovex.drarator-multiuser.win.monthly.9.99.7d.trial";

    /// <summary>
    /// The sequences are stored as passed, with no copy and no null check.
    /// </summary>
    public MultiplePlansConfiguration(IEnumerable<string> inApps, bool enableAlternativeInApps, IEnumerable<string> alternativeInApps, string discountCode)
    {
        this.InApps = inApps;
        this.EnableAlternativeInApps = enableAlternativeInApps;
        this.AlternativeInApps = alternativeInApps;
        this.DiscountCode = discountCode;
    }

    public static MultiplePlansConfiguration Default { get; } = new(
        primaryInApps,
        false,
        alternativeInApps,
        string.Empty);

    public static MultiplePlansConfiguration WinbackDefault { get; } = new(
        winbackInApps,
        false,
        winbackAlternativeInApps,
        string.Empty);

    public IEnumerable<string> InApps { get; }

    public string DiscountCode { get; }

    public bool EnableAlternativeInApps { get; }

    public IEnumerable<string> AlternativeInApps { get; }
}
