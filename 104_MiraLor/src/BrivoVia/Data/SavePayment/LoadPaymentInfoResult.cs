/*
 * JSON model of a stored payment as loaded back: its id, origin, validity window, creation time,
 * status, store item id and purchase payload.
 */
using System;
using Newtonsoft.Json;

namespace OfficeSuite.BrivoVia.Data.SavePayment
{
    [Serializable]
    public class LoadPaymentInfoResult
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "origin")]
        public string Origin { get; set; }

        /// <summary>
        /// Longs stay 0 when the key is absent, so a missing window reads as 0 to 0.
        /// </summary>
        [JsonProperty(PropertyName = "validFrom")]
        public long ValidFrom { get; set; }

        [JsonProperty(PropertyName = "validTo")]
        public long ValidTo { get; set; }

        [JsonProperty(PropertyName = "created")]
        public long Created { get; set; }

        [JsonProperty(PropertyName = "status")]
        public string Status { get; set; }

        /// <summary>
        /// Required.Default: the key may be missing, which leaves this null.
        /// </summary>
        [JsonProperty(PropertyName = "inAppItemId", Required = Required.Default)]
        public string InAppItemId { get; set; }

        [JsonProperty(PropertyName = "payload")]
        public PaymentPayload Payload { get; set; }
    }

}
