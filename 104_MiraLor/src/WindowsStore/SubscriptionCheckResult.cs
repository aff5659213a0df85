/*
 * Holds the outcome of a store subscription check: whether a subscription is held, and the store
 * license given at construction.
 */
namespace MiraLor.WindowsStore
{
    public class SubscriptionCheckResult
    {
        public SubscriptionCheckResult(bool hasSubscription, Windows.Services.Store.StoreLicense storeLicense)
        {
            HasSubscription = hasSubscription;
            StoreLicense = storeLicense;
        }

        public bool HasSubscription { get; private set; }

        public Windows.Services.Store.StoreLicense StoreLicense { get; private set; }
    }
}
