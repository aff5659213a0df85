using System;
using OfficeSuite.BrivoVia.Data.SavePayment;
using Windows.Services.Store;

namespace MiraLor.WindowsStore
{
    /// <summary>
    /// Builds the payment that saves a Microsoft Store purchase to the account service.
    /// </summary>
    public class PaymentCreator
    {
        private const string MicrosoftStoreOrigin = "MICROSOFT_STORE";

        public Payment Create(string productId, string pricingPlanName, string inAppId, string customerStoreId, StoreSku sku,
                              string campaignId, DateTimeOffset validTo, StorePrice price, string abTestGroup, string promotion, string goPremiumSource)
        {
            return Create(productId, pricingPlanName, inAppId, customerStoreId, sku, campaignId, validTo, price, sku.SubscriptionInfo, abTestGroup, promotion, goPremiumSource);
        }

        /// <summary>
        /// The billing and trial periods come from subscriptionInfo; without it (a one-off durable)
        /// the billing period is "oneoff" and there is no trial.
        /// </summary>
        public Payment Create(string productId, string pricingPlanName, string inAppId, string customerStoreId, StoreSku sku,
                              string campaignId, DateTimeOffset validTo, StorePrice price, StoreSubscriptionInfo subscriptionInfo,
                              string abTestGroup, string promotion, string goPremiumSource)
        {
            DateTimeOffset now = DateTimeOffset.UtcNow;
            bool hasTrial = subscriptionInfo != null && subscriptionInfo.HasTrialPeriod;

            return new Payment
            {
                InAppItemId = inAppId,
                Origin = MicrosoftStoreOrigin,
                ValidFrom = now.ToUnixTimeMilliseconds(),
                ValidTo = validTo.ToUnixTimeMilliseconds(),
                Payload = new PaymentPayload
                {
                    ProductId = productId,
                    SkuId = sku.StoreId,
                    MicrosoftStoreIdKey = customerStoreId,
                    PurchaseTime = now.ToUnixTimeMilliseconds(),
                    PurchaseProduct = pricingPlanName,
                    BillingPeriod = subscriptionInfo == null ? "oneoff" : ToIso8601(subscriptionInfo.BillingPeriod, subscriptionInfo.BillingPeriodUnit),
                    TrialPeriod = hasTrial ? ToIso8601(subscriptionInfo.TrialPeriod, subscriptionInfo.TrialPeriodUnit) : "P0D",
                    IsTrial = sku.CollectionData?.IsTrial ?? false,
                    PriceMicros = GetPriceMicros(price),
                    CurrencyCode = price?.CurrencyCode,
                    CampaignId = campaignId,
                    Promotion = promotion,
                    ABTestGroup = abTestGroup,
                    GoPremiumSource = goPremiumSource
                }
            };
        }

        /// <summary>
        /// 0 when the store gives no price or its base price cannot be read.
        /// </summary>
        private static double GetPriceMicros(StorePrice price)
        {
            if (price != null && new PriceFormater(price.CurrencyCode).TryParse(price.FormattedBasePrice, out double value))
            {
                return Math.Round(value * 1000000);
            }

            return 0;
        }

        /// <summary>
        /// 1 and Year give "P1Y", 7 and Day give "P7D"; minutes and hours are written as time parts.
        /// </summary>
        private static string ToIso8601(uint length, StoreDurationUnit unit)
        {
            return unit switch
            {
                StoreDurationUnit.Year => $"P{length}Y",
                StoreDurationUnit.Month => $"P{length}M",
                StoreDurationUnit.Week => $"P{length}W",
                StoreDurationUnit.Day => $"P{length}D",
                StoreDurationUnit.Hour => $"PT{length}H",
                _ => $"PT{length}M"
            };
        }
    }
}
