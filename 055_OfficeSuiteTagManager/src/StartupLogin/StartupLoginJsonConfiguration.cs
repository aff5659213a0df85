/*
 * Describes the JSON shape of the startup login settings; all three keys are Required.Always, so
 * Json.NET fails deserialization if any of them is missing or null instead of leaving a default
 * value.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace OfficeSuite.TagManager.StartupLogin
{
    [Serializable]
    public class StartupLoginJsonConfiguration
    {
        [JsonProperty(PropertyName = "isEnabled", Required = Required.Always)]
        public bool IsEnabled
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "frequency", Required = Required.Always)]
        public int Frequency
        {
            get;
            set;
        }
      
        [JsonProperty(PropertyName = "maxViews", Required = Required.Always)]
        public int MaxViews
        {
            get;
            set;
        }
    }
}
