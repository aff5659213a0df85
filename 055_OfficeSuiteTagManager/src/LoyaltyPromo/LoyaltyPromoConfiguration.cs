namespace OfficeSuite.TagManager.LoyaltyPromo;

/// <summary>
/// Configuration for the Loyalty Promo feature.
/// </summary>
public class LoyaltyPromoConfiguration
{
    /// <summary>
    /// Initializes a new instance of the LoyaltyPromoConfiguration class.
    /// </summary>
    /// <param name="isEnabled">Gets a value indicating whether the Loyalty Promo functionality is enabled.</param>
    /// <param name="dialogFrequencyDays">Gets the minimum number of days between showing the dialog.</param>
    /// <param name="oldSubscriptionThresholdDays">Gets the number of days after which a payment is considered old if no active subscription exists.</param>
    /// <param name="promoUrl">Gets the URL used for the promo action navigation.</param>
    /// <param name="discountPercentage">Gets the discount percentage shown in the dialog.</param>
    public LoyaltyPromoConfiguration(bool isEnabled, int dialogFrequencyDays, int oldSubscriptionThresholdDays,
        string promoUrl, string discountPercentage)
    {
        IsEnabled = isEnabled;
        DialogFrequencyDays = dialogFrequencyDays;
        OldSubscriptionThresholdDays = oldSubscriptionThresholdDays;
        PromoUrl = promoUrl;
        DiscountPercentage = discountPercentage;
    }


    /// <summary>
    /// Gets a value indicating whether the Loyalty Promo functionality is enabled.
    /// </summary>
    public bool IsEnabled { get; }

    /// <summary>
    /// Gets the minimum number of days between showing the dialog.
    /// </summary>
    public int DialogFrequencyDays { get; }

    /// <summary>
    /// Gets the number of days after which a payment is considered "old" if no subscriptions active.
    /// </summary>
    public int OldSubscriptionThresholdDays { get; }

    /// <summary>
    /// Gets the URL for the promo action navigation.
    /// </summary>
    public string PromoUrl { get; }

    /// <summary>
    /// Gets the discount percentage to display in the dialog.
    /// </summary>
    public string DiscountPercentage { get; }

    /// <summary>
    /// Gets the default configuration for GalleTra.
    /// </summary>
    public static LoyaltyPromoConfiguration DefaultGalleTra =>
        new(
            isEnabled: false,
            dialogFrequencyDays: 14,
            oldSubscriptionThresholdDays: 30,
            promoUrl: "https://vendor.example/office/lp/store-loyalty-promo?referrer=pdfloyalty&source=pdfloyalty",
            discountPercentage: "50"
        );

    /// <summary>
    /// Gets the default configuration for DraraTor.
    /// </summary>
    public static LoyaltyPromoConfiguration DefaultDraraTor =>
        new(
            isEnabled: false,
            dialogFrequencyDays: 14,
            oldSubscriptionThresholdDays: 30,
            promoUrl: "https://vendor.example/pdf/lp/store-loyalty-promo?referrer=officeloyalty&source=officeloyalty",
            discountPercentage: "50"
        );
}
