/*
 * Response envelope for the pricing lookup: the JSON key "response" fills Pricing and the key
 * "error" fills PayProError.
 */
using Newtonsoft.Json;
using System;

#pragma warning disable

namespace OfficeSuite.BrivoVia.Data.PayPro
{
    [Serializable]
    public class PPGProductPricingResponse
    {
        [JsonProperty(PropertyName = "response")]
        public PPGPricing Pricing { get; set; }

        [JsonProperty(PropertyName = "error")]
        public string PayProError { get; set; }
    }
}
