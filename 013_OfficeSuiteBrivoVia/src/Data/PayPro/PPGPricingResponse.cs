/*
 * Shapes the pricing payload. PPGPricing carries one display currency for the whole list and a
 * sequence of PPGPricingData entries, each giving a product's name, numeric id, and its price
 * before and after discount.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;

#pragma warning disable

namespace OfficeSuite.BrivoVia.Data.PayPro
{
    [Serializable]
    public class PPGPricing
    {
        [JsonProperty(PropertyName = "displayCurrency")]
        public string DisplayCurrency { get; set; }

        [JsonProperty(PropertyName = "productPricings")]
        public IEnumerable<PPGPricingData> ProductPricings { get; set; }
    }

    [Serializable]
    public class PPGPricingData
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "productId")]
        public int ProductId { get; set; }

        /// <summary>
        /// Prices are doubles, so amounts such as 9.99 are stored in binary floating point and may
        /// not compare exactly.
        /// </summary>
        [JsonProperty(PropertyName = "displayPriceBeforeDiscount")]
        public double DisplayPriceBeforeDiscount { get; set; }

        [JsonProperty(PropertyName = "displayPrice")]
        public double DisplayPrice { get; set; }
    }
}
