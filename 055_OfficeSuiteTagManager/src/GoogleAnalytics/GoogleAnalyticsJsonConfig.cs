/*
 * Maps the JSON keys MeasurementID and ApiSecret to strings. An explicit null fails
 * deserialization, while a missing key leaves null.
 */
using Newtonsoft.Json;
using System;

namespace OfficeSuite.TagManager.GoogleAnalytics
{
    [Serializable]
    public class GoogleAnalyticsJsonConfig
    {
        [JsonProperty(PropertyName = "MeasurementID", Required = Required.DisallowNull)]
        public string MeasurementId { get; set; }

        [JsonProperty(PropertyName = "ApiSecret", Required = Required.DisallowNull)]
        public string ApiSecret { get; set; }
    }
}
