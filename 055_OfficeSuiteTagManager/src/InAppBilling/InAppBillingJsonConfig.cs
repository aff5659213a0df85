/*
 * JSON model for billing flags. Required.Always makes Json.NET throw when a flag is absent or
 * null, rather than quietly defaulting to false.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace OfficeSuite.TagManager.InAppBilling
{
    [Serializable]
    public class InAppBillingJsonConfig
    { 
        [JsonProperty(Required = Required.Always, PropertyName = "IsEnabled")]
        public bool IsEnabled { get; set; }
        [JsonProperty(Required = Required.Always, PropertyName = "ShouldSendUtmParameters")]
        public bool ShouldSendUtmParameters { get; set; }
    }
}
