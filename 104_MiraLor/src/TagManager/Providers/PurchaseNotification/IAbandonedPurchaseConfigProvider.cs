/*
 * Abandoned purchase configuration source with a Changed event for refreshes.
 */
using OfficeSuite.TagManager.PurchaseNotification;

namespace MiraLor.TagManager.Providers.PurchaseNotification;

public interface IAbandonedPurchaseConfigProvider : IChangeable
{
    AbandonedPurchaseConfiguration GetAbandonedPurchaseConfig();
}
