/*
 * JSON model of the reply to a save-payment request: a status string plus an optional other user
 * id.
 */
using System;
using Newtonsoft.Json;

namespace OfficeSuite.BrivoVia.Data.SavePayment
{
    [Serializable]
    public class SavePaymentResult
    {
        [JsonProperty(PropertyName = "status")]
        public string Status { get; set; }

        /// <summary>
        /// May be missing from the reply, in which case it stays null.
        /// </summary>
        [JsonProperty(PropertyName = "anotherUserId", Required = Required.Default)]
        public string AnotherUserId { get; set; }
    }
}
