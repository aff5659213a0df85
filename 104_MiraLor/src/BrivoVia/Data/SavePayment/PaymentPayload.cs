/*
 * JSON model of the purchase details attached to a payment: product and SKU ids, store key,
 * purchase time, billing and trial periods, price and currency. It also carries campaign,
 * promotion, country, A/B group, upgrade source, install and analytics ids, and partner. Payment
 * and LoadPaymentInfoResult both embed it as their payload.
 */
using System;
using Newtonsoft.Json;

namespace OfficeSuite.BrivoVia.Data.SavePayment
{
    [Serializable]
    public class PaymentPayload
    {
        [JsonProperty(PropertyName = "productId")]
        public string ProductId { get; set; }

        [JsonProperty(PropertyName = "skuId")]
        public string SkuId { get; set; }

        /// <summary>
        /// The JSON key is hyphenated, unlike the others. AllowNull means deserialization fails if
        /// the key is missing, though a null value is accepted.
        /// </summary>
        [JsonProperty(PropertyName = "microsoft-store-id-key", Required = Required.AllowNull)]
        public string MicrosoftStoreIdKey { get; set; }

        /// <summary>
        /// Unix milliseconds, UTC.
        /// </summary>
        [JsonProperty(PropertyName = "purchaseTime")]
        public long PurchaseTime { get; set; }

        [JsonProperty(PropertyName = "purchaseProduct")]
        public string PurchaseProduct { get; set; }

        /// <summary>
        /// ISO 8601 durations, e.g. "P1Y" and "P7D".
        /// </summary>
        [JsonProperty(PropertyName = "billingPeriod")]
        public string BillingPeriod { get; set; }

        /// <summary>
        /// A string like BillingPeriod; no format is enforced here.
        /// </summary>
        [JsonProperty(PropertyName = "trialPeriod")]
        public string TrialPeriod { get; set; }

        /// <summary>
        /// Defaults to false when the key is absent.
        /// </summary>
        [JsonProperty(PropertyName = "isTrial")]
        public bool IsTrial { get; set; }

        /// <summary>
        /// The price in millionths of the currency unit: 9.99 is 9990000.
        /// </summary>
        [JsonProperty(PropertyName = "priceMicros")]
        public double PriceMicros { get; set; }

        [JsonProperty(PropertyName = "currencyCode")]
        public string CurrencyCode { get; set; }

        [JsonProperty(PropertyName = "campaignId")]
        public string CampaignId { get; set; }

        [JsonProperty(PropertyName = "promotion")]
        public string Promotion { get; set; }

        [JsonProperty(PropertyName = "countryCode")]
        public string CountryCode { get; set; }

        [JsonProperty(PropertyName = "abTestGroup")]
        public string ABTestGroup { get; set; }

        [JsonProperty(PropertyName = "goPremiumSource")]
        public string GoPremiumSource { get; set; }

        /// <summary>
        /// Stored as a string, not a number, so it is written to JSON with quotes.
        /// </summary>
        [JsonProperty(PropertyName = "daysAfterInstallation")]
        public string DaysAfterInstallation { get; set; }

        [JsonProperty(PropertyName = "installationId")]
        public string InstallationId { get; set; }

        [JsonProperty(PropertyName = "analyticsClientId")]
        public string AnalyticsClientId { get; set; }

        [JsonProperty(PropertyName = "partner")]
        public string Partner { get; set; }
    }
}
