/*
 * Describes the JSON shape of the rate dialog settings: whether the dialog is enabled, its maximum
 * number of displays, the minimum launch and day counts, and an optional forced version.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace OfficeSuite.TagManager.RateProduct
{
    [Serializable]
    public class RateProductJsonConfig
    {
        [JsonProperty(PropertyName = "IsRateDialogEnabled", Required = Required.Always)]
        public bool IsRateDialogEnabled
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "MaxRateDialogDisplays", Required = Required.Always)]
        public int MaxRateDialogDisplays
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "MinimumNumberOfDaysSinceFirstLaunch", Required = Required.Always)]
        public int MinimumNumberOfDaysSinceFirstLaunch
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "MinimumNumberOfLaunches", Required = Required.Always)]
        public int MinimumNumberOfLaunches
        {
            get;
            set;
        }

        /// <summary>
        /// AllowNull means the key must be present but may be null, whereas the other four must be
        /// present and non-null; a missing key makes deserialization fail.
        /// </summary>
        [JsonProperty(PropertyName = "RateDialogForcedVersion", Required = Required.AllowNull)]
        public Version RateDialogForcedVersion
        {
            get;
            set;
        }
    }
}
