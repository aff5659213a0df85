/*
 * Holds one purchasable in-app option with its discount code, display flags, type label and
 * related in-app identifiers for upsell, intro and fallback offers.
 */
using System.Collections.Generic;

namespace OfficeSuite.TagManager.OneStep;

public class InAppConfig
{
    /// <summary>
    /// Short form that leaves the option unselected, unhighlighted, untyped and not promoting AI.
    /// </summary>
    public InAppConfig(
        string inApp,
        string discountCode)
        : this(inApp, discountCode, false, false, string.Empty, false)
    {
    }

    public InAppConfig(string inApp, string discountCode, bool isSelected, bool isHighlighted, string type, bool promoteAI)
    {
        InApp = inApp;
        DiscountCode = discountCode;
        IsSelected = isSelected;
        IsHighlighted = isHighlighted;
        Type = type;

        // Related identifiers start empty rather than null and are filled afterwards through their
        // setters, as the object initializers in OneStepConfiguration do.
        UpsellInApp = string.Empty;
        IntroInApps = new List<string>();
        FallbackInApp = string.Empty;
        FallbackDiscountCode = string.Empty;
        PromoteAI = promoteAI;
    }

    public string InApp { get; }
    public string DiscountCode { get; }
    public bool IsSelected { get; }
    public bool IsHighlighted { get; }
    public string Type { get; }
    public string UpsellInApp { get; set; }
    public IEnumerable<string> IntroInApps { get; set; }
    public string FallbackInApp { get; set; }
    public string FallbackDiscountCode { get; set; }
    public bool PromoteAI { get; set; }
    public static InAppConfig Empty { get; } = new InAppConfig(string.Empty, string.Empty);

}
