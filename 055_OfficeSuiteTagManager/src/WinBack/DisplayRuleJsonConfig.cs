/*
 * Describes one display rule as it appears in JSON, with the period kept as text that
 * JsonToWinBackConfigConverter later splits into two integers; a rule whose period can't be parsed
 * is dropped there rather than rejected here.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace OfficeSuite.TagManager.WinBack
{
    [Serializable]
    public class DisplayRuleJsonConfig
    {
        [JsonProperty(PropertyName = "period", Required = Required.Always)]
        public string Period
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
        
        [JsonProperty(PropertyName = "maxViewsPerDay", Required = Required.Always)]
        public int MaxViewsPerDay
        {
            get;
            set;
        }
    }
}
