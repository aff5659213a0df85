/*
 * Immutable switch for a personal promotion, with its discount code, percentage and a sequence of
 * promotional day numbers.
 */
using System.Collections.Generic;

namespace OfficeSuite.TagManager.PersonalPromo;

public class PersonalPromoConfiguration
{
    public PersonalPromoConfiguration(bool isEnabled, string discountCode, int discountPercentage, IEnumerable<int> promotionalDays)
    {
        this.IsEnabled = isEnabled;
        this.DiscountCode = discountCode;
        this.DiscountPercentage = discountPercentage;
        this.PromotionalDays = promotionalDays;
    }

    public bool IsEnabled { get; }

    public string DiscountCode { get; }

    public int DiscountPercentage { get; }

    public IEnumerable<int> PromotionalDays { get; }

    /// <summary>
    /// Default is disabled, with an empty code, 0 percent and an empty day array, so this preset
    /// never hands out a null day sequence.
    /// </summary>
    public static PersonalPromoConfiguration Default { get; } = new(
        false,
        string.Empty,
        0,
        new int[0]);
}
