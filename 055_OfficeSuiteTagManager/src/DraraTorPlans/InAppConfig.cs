/*
 * Holds an in-app identifier, whether it is highlighted, and a discount code. The two-argument
 * constructor sets the discount code to an empty string.
 */
namespace OfficeSuite.TagManager.DraraTorPlans;

public class InAppConfig
{
    public InAppConfig(string inApp, bool isHighlighted)
        : this(inApp, isHighlighted, string.Empty)
    {
    }

    public InAppConfig(string inApp, bool isHighlighted, string discountCode)
    {
        InApp = inApp;
        IsHighlighted = isHighlighted;
        DiscountCode = discountCode;
    }

    public string InApp { get; }
    public bool IsHighlighted { get; }
    public string DiscountCode { get; }
}
