/*
 * Holds the Go Premium settings read from JSON: a dialog flag and two integers. Each rejects an
 * explicit null, but falls back to false or 0 when its key is absent.
 */
using Newtonsoft.Json;
using System;

namespace OfficeSuite.TagManager.GoPremium
{
    [Serializable]
    public class GoPremiumJsonConfig
    {
        [JsonProperty(PropertyName = "DisplayDialogVariable", Required = Required.DisallowNull)]
        public bool DisplayDialogVariable { get; set; }

        [JsonProperty(PropertyName = "FrequencyVariable_InMinutes", Required = Required.DisallowNull)]
        public int FrequencyVariable { get; set; }

        [JsonProperty(PropertyName = "ViewsVariable", Required = Required.DisallowNull)]
        public int ViewsVariable { get; set; }
    }
}
