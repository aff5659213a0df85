/*
 * Describes the rate-dialog settings as JSON from the tag manager. Its property names differ from
 * those of UwpRateProductConfiguration.
 */
using Newtonsoft.Json;
using System;

namespace OfficeSuite.TagManager.RateProduct
{
    [Serializable]
    public class UwpRateProductJsonConfig
    {
        /// <summary>
        /// Required.Always makes Json.NET throw when this member, or any of the three counters
        /// below, is missing or null.
        /// </summary>
        [JsonProperty(PropertyName = "IsRateDialogEnabled", Required = Required.Always)]
        public bool IsRateDialogEnabled { get; set; }

        [JsonProperty(PropertyName = "MaxRateDialogDisplays", Required = Required.Always)]
        public int MaxRateDialogDisplays { get; set; }

        [JsonProperty(PropertyName = "MinimumNumberOfDaysSinceFirstLaunch", Required = Required.Always)]
        public int MinimumNumberOfDaysSinceFirstLaunch { get; set; }

        [JsonProperty(PropertyName = "MinimumNumberOfLaunches", Required = Required.Always)]
        public int MinimumNumberOfLaunches { get; set; }

        /// <summary>
        /// AllowNull means the key must be present, but its value may be null.
        /// </summary>
        [JsonProperty(PropertyName = "RateDialogForcedVersion", Required = Required.AllowNull)]
        public Version RateDialogForcedVersion { get; set; }
    }
}
