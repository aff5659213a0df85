using System;

using Newtonsoft.Json;

namespace OfficeSuite.TagManager.PDFExtra
{
    /// <summary>
    /// Describes the skip premium features screen Json configuration.
    /// </summary>
    [Serializable]
    public class SkipPremiumFeaturesScreenJsonConfig
    {
        /// <summary>
        /// == true if the skip premium features screen feature is enabled
        /// </summary>
        [JsonProperty(PropertyName = "IsEnabled", Required = Required.Always)]
        public bool IsEnabled
        {
            // JSON key is "IsEnabled" with a capital I, unlike the PayPro payload; a missing key
            // fails deserialization.
            get;
            set;
        }

        /// <summary>
        /// AB test group name. Can be omitted/null/empty
        /// </summary>
        [JsonProperty(PropertyName = "ABTestGroup", Required = Required.Default)]
        public string ABTestGroup
        {
            get;
            set;
        }
    }
}
