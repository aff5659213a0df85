namespace MiraLor.BrivoVia.Upgrade
{
    /// <summary>
    /// The outcome of buying a consumable pack from a store, with the product details that the
    /// purchase is reported with.
    /// </summary>
    public class ConsumablePurchaseResult
    {
        public ConsumablePurchaseResult(bool isPurchaseSuccessful, string purchaseProduct = null, string billingPeriod = null,
            string trialPeriod = null, string currencyCode = null, double price = 0, bool isSubscription = false, bool hasTrial = false)
        {
            IsPurchaseSuccessful = isPurchaseSuccessful;
            PurchaseProduct = purchaseProduct;
            BillingPeriod = billingPeriod;
            TrialPeriod = trialPeriod;
            CurrencyCode = currencyCode;
            Price = price;
            IsSubscription = isSubscription;
            HasTrial = hasTrial;
        }

        public bool IsPurchaseSuccessful { get; }

        public string PurchaseProduct { get; }

        public string BillingPeriod { get; }

        public string TrialPeriod { get; }

        public string CurrencyCode { get; }

        public double Price { get; }

        public bool IsSubscription { get; }

        public bool HasTrial { get; }
    }
}
