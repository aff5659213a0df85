/*
 * Describes the JSON shape of the PDF Extra win back settings and mirrors WinBackConfiguration
 * property for property. Every property is marked Required.Always, so Json.NET rejects a document
 * that lacks any of the six keys or sets one to null, throwing a JsonSerializationException
 * instead of leaving a zero or false.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace OfficeSuite.TagManager.PDFExtra.WinBack
{
    /// <summary>
    /// Describes the win back Json configuration.
    /// </summary>
    [Serializable]
    public class WinBackJsonConfig
    {
        /// <summary>
        /// Json.NET fails here if the value can't be read as an integer.
        /// </summary>
        [JsonProperty(PropertyName = "FreeTrialThresholdDays", Required = Required.Always)]
        public int FreeTrialThresholdDays
        {
            get;
            set;
        }

        /// <summary>
        /// == true if the win back feature is enabled
        /// </summary>
        [JsonProperty(PropertyName = "IsEnabled", Required = Required.Always)]
        public bool IsEnabled
        {
            get;
            set;
        }
        
        /// <summary>
        /// The key names match the data contract member names in WinBackConfiguration, so both
        /// forms use the same spelling.
        /// </summary>
        [JsonProperty(PropertyName = "DaysBeforeExpirationThreshold", Required = Required.Always)]
        public int DaysBeforeExpirationThreshold
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "DaysBetweenViews", Required = Required.Always)]
        public int DaysBetweenViews
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "MaxViews", Required = Required.Always)]
        public int MaxViews
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "MaxViewsPerDay", Required = Required.Always)]
        public int MaxViewsPerDay
        {
            get;
            set;
        }
    }
}
