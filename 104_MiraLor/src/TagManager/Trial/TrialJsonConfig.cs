using System;
using Newtonsoft.Json;

// ReSharper disable InconsistentNaming

namespace MiraLor.TagManager.Trial
{
    /// <summary>
    /// Every key is Required.Always, so Newtonsoft throws during deserialization when any key is
    /// missing or null.
    /// </summary>
    [Serializable]
    public class TrialJsonConfig
    {
        /// <summary>
        /// PropertyName pins the JSON key, so renaming a C# property does not change the file
        /// format.
        /// </summary>
        [JsonProperty(Required = Required.Always, PropertyName = "IsTrialEnabled_TrueOrFalse")]
        public bool IsTrialEnabled_TrueOrFalse { get; set; }

        [JsonProperty(Required = Required.Always, PropertyName = "TrialPeriod_InDays")]
        public int TrialPeriod_InDays { get; set; }

        [JsonProperty(Required = Required.Always, PropertyName = "StartTrialFirstDisplay_MinutesAfterStartUp")]
        public int StartTrialFirstDisplay_MinutesAfterStartUp { get; set; }

        [JsonProperty(Required = Required.Always, PropertyName = "DaysLeftViewFirstDisplay_MinutesAfterTrialStart")]
        public int DaysLeftViewFirstDisplay_MinutesAfterTrialStart { get; set; }

        [JsonProperty(Required = Required.Always, PropertyName = "DaysLeftViewFrequency_InMinutes")]
        public int DaysLeftViewFrequency_InMinutes { get; set; }

        [JsonProperty(Required = Required.Always, PropertyName = "DaysLeftViewMaxViews")]
        public int DaysLeftViewMaxViews { get; set; }

        [JsonProperty(Required = Required.Always, PropertyName = "ExpiredViewFrequency_InMinutes")]
        public int ExpiredViewFrequency_InMinutes { get; set; }

        [JsonProperty(Required = Required.Always, PropertyName = "ExpiredViewMaxViews")]
        public int ExpiredViewMaxViews { get; set; }

        /// <summary>
        /// Expected data in format [{HighSeveritiyDays},{NormalSeverityDays}]. Valid data example: [3,7]
        /// </summary>
        [JsonProperty(Required = Required.Always, PropertyName = "TrialBanderolSeverities_High_Normal")]
        public string TrialBanderolSeverities_High_Normal { get; set; }
    }
}
