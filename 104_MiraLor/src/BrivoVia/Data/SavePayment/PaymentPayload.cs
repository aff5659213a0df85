using System;
using Newtonsoft.Json;

namespace OfficeSuite.BrivoVia.Data.SavePayment
{
    /// <summary>
    /// Product details nested inside a payment.
    /// </summary>
    [Serializable]
    public class PaymentPayload
    {
        [JsonProperty(PropertyName = "productId")]
        public string ProductId { get; set; }

        [JsonProperty(PropertyName = "skuId")]
        public string SkuId { get; set; }

        /// <summary>
        /// The key must appear in the JSON, even if its value is null; deserializing fails when it
        /// is missing.
        /// </summary>
        [JsonProperty(PropertyName = "microsoft-store-id-key", Required = Required.AllowNull)]
        public string MicrosoftStoreIdKey { get; set; }

    }
}
