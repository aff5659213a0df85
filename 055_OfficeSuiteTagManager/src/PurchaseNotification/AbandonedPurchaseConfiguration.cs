/*
 * Single flag that switches the abandoned-purchase feature on. Default leaves it off.
 */
namespace OfficeSuite.TagManager.PurchaseNotification;

public class AbandonedPurchaseConfiguration
{
    public AbandonedPurchaseConfiguration(bool isEnabled)
    {
        this.IsEnabled = isEnabled;
    }

    public bool IsEnabled { get; }

    public static AbandonedPurchaseConfiguration Default { get; } = new(
        false);
}
