/*
 * Reads a SKU's subscription details, checking IsSubscription first so SubscriptionInfo is read
 * only for subscription SKUs. A non-subscription SKU gives fixed fallback values: no trial, a zero
 * trial period, a Day unit, or false with the default unit from TryGetBillingPeriodUnit.
 */
using Windows.Services.Store;

namespace MiraLor.WindowsStore
{
    public static class StoreSkuExtensions
    {
        public static bool HasTrial(this StoreSku sku)
        {
            return sku.IsSubscription && sku.SubscriptionInfo.HasTrialPeriod;
        }

        public static uint GetTrialPeriod(this StoreSku sku)
        {
            if (sku.IsSubscription == false)
            {
                return 0;
            }

            return sku.SubscriptionInfo.TrialPeriod;
        }

        public static StoreDurationUnit GetTrialPeriodUnit(this StoreSku sku)
        {
            if (sku.IsSubscription == false)
            {
                return StoreDurationUnit.Day;
            }

            return sku.SubscriptionInfo.TrialPeriodUnit;
        }

        public static bool TryGetBillingPeriodUnit(this StoreSku sku, out StoreDurationUnit durationUnit)
        {
            if (sku.IsSubscription)
            {
                durationUnit = sku.SubscriptionInfo.BillingPeriodUnit;
                return true;
            }

            durationUnit = default;
            return false;
        }

    }

}
