/*
 * Describes the win back JSON as a map from severity name to an integer plus a list of display
 * rules; both are required, so a document missing either one fails deserialization.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;

namespace OfficeSuite.TagManager.WinBack
{
    [Serializable]
    public class WinBackJsonConfiguration
    {
        [JsonProperty(PropertyName = "severities", Required = Required.Always)]
        public IDictionary<string, int> Severities
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "displayRules", Required = Required.Always)]
        public IEnumerable<DisplayRuleJsonConfig> DisplayRules
        {
            get;
            set;
        }
    }
}
