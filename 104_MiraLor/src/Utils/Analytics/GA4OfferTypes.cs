/*
 * Offer type label strings for GA4 analytics, covering trial, direct purchase, add-on and a second
 * trial variant.
 */
namespace MiraLor.Utils.Analytics;

public static class GA4OfferTypes
{
    public const string Trail = "start trial";
    public const string DirectPurchase = "direct purchase";
    public const string AddOn = "add-on";
    public const string TrialWithoutCard = "trial without cc v2";
}
