/*
 * JSON model of a payment to be saved, carrying the validity window, origin, store item id and
 * purchase payload.
 */
using System;
using Newtonsoft.Json;

namespace OfficeSuite.BrivoVia.Data.SavePayment
{
    [Serializable]
    public class Payment
    {
        /// <summary>
        /// Required.AllowNull makes Newtonsoft demand that the "id" key be present, though its
        /// value may be null.
        /// </summary>
        [JsonProperty(PropertyName = "id", Required = Required.AllowNull)]
        public string Id { get; set; }

        /// <summary>
        /// Unlike Id, this key may be absent entirely.
        /// </summary>
        [JsonProperty(PropertyName = "inAppItemId", Required = Required.Default)]
        public string InAppItemId { get; set; }

        [JsonProperty(PropertyName = "origin")]
        public string Origin { get; set; }

        [JsonProperty(PropertyName = "validFrom")]
        public long ValidFrom { get; set; }

        [JsonProperty(PropertyName = "validTo")]
        public long ValidTo { get; set; }

        [JsonProperty(PropertyName = "payload")]
        public PaymentPayload Payload { get; set; }
    }
}
