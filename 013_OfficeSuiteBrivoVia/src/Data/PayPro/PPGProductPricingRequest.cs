/*
 * Request body for a pricing lookup. The test flag, key and language sit at the top level, and
 * Products lists each product id with the quantity wanted.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

#pragma warning disable

namespace OfficeSuite.BrivoVia.Data.PayPro
{
    [Serializable]
    public class PPGProductPricingRequest
    {
        [JsonProperty(PropertyName = "useTestMode")]
        public bool UseTestMode { get; set; }

        [JsonProperty(PropertyName = "secretKey")]
        public string SecretKey { get; set; }

        [JsonProperty(PropertyName = "language")]
        public string Language { get; set; }

        /// <summary>
        /// By default Newtonsoft writes a null sequence as JSON null, not as an empty array.
        /// </summary>
        [JsonProperty(PropertyName = "products")]
        public IEnumerable<PPGRequestProduct> Products { get; set; }
    }

    [Serializable]
    public class PPGRequestProduct
    {
        [JsonProperty(PropertyName = "productId")]
        public int ProductId { get; set; }

        [JsonProperty(PropertyName = "quantity")]
        public int Quantity { get; set; }
    }
}
