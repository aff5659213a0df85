using System;
using Newtonsoft.Json;

// ReSharper disable InconsistentNaming

namespace MiraLor.TagManager.GoPremium
{
    /// <summary>
    /// All three keys are required. Deserialization fails if any is absent.
    /// </summary>
    [Serializable]
    public class GoPremiumJsonConfig
    {
        [JsonProperty(Required = Required.Always, PropertyName = "DisplayDialogVariable")]
        public bool DisplayDialogVariable { get; set; }

        /// <summary>
        /// The JSON key carries the _InMinutes suffix while the property does not. The converter
        /// maps it to FrequencyPeriodInMinutes.
        /// </summary>
        [JsonProperty(Required = Required.Always, PropertyName = "FrequencyVariable_InMinutes")]
        public int FrequencyVariable { get; set; }

        [JsonProperty(Required = Required.Always, PropertyName = "ViewsVariable")]
        public int ViewsVariable { get; set; }
    }
}
