/*
 * Describes the JSON shape of the multiple-plans settings for Newtonsoft.Json. It maps camel-case
 * keys to properties and marks which keys must appear.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace OfficeSuite.TagManager.MultiplePlans
{
    [System.Serializable]
    public class MultiplePlansJsonConfig
    {
        /// <summary>
        /// Required.Always makes deserialization throw a JsonSerializationException when this key
        /// is missing or holds null. The same holds for the next three keys.
        /// </summary>
        [JsonProperty(PropertyName = "offerMultiplePlans", Required = Required.Always)]
        public bool OfferMultiplePlans { get; set; }

        [JsonProperty(PropertyName = "colorBuyButton", Required = Required.Always)]
        public string ColorBuyButton { get; set; }

        [JsonProperty(PropertyName = "abTestGroup", Required = Required.Always)]
        public string AbTestGroup { get; set; }

        /// <summary>
        /// Maps in-app keys to in-app values, both read as plain strings.
        /// </summary>
        [JsonProperty(PropertyName = "inApps", Required = Required.Always)]
        public IDictionary<string, string> InApps { get; set; }

        /// <summary>
        /// Required.Default lets this key and the two below be absent. FallbackInApp and
        /// DiscountCode then stay null, and ShowMonthlyPrices stays false.
        /// </summary>
        [JsonProperty(PropertyName = "fallbackInApp", Required = Required.Default)]
        public string FallbackInApp { get; set; }

        [JsonProperty(PropertyName = "discountCode", Required = Required.Default)]
        public string DiscountCode { get; set; }

        [JsonProperty(PropertyName = "showMonthlyPrices", Required = Required.Default)]
        public bool ShowMonthlyPrices { get; set; }
    }
}
