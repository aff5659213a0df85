/*
 * JSON model of one promotion, pairing its id and payload with an active time window and the
 * message groups it belongs to.
 */
using System;
using Newtonsoft.Json;
using MiraLor.Promotions;

namespace MiraLor.BrivoVia.Data.Promotions
{
    [Serializable]
    public class PromotionData
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "payload")]
        public PayloadData Payload { get; set; }

        /// <summary>
        /// Required.Default lets the key be absent; the long then stays 0, and the same holds for
        /// ActiveTo.
        /// </summary>
        [JsonProperty(PropertyName = "activeFrom", Required = Required.Default)]
        public long ActiveFrom { get; set; }

        [JsonProperty(PropertyName = "activeTo", Required = Required.Default)]
        public long ActiveTo { get; set; }

        /// <summary>
        /// Stays null when the JSON has no messageGroups key.
        /// </summary>
        [JsonProperty(PropertyName = "messageGroups", Required = Required.Default)]
        public PromotionGroup[] MessageGroups { get; set; }
    }
}
