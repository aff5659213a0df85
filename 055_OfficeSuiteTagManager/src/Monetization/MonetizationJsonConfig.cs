using System;
using Newtonsoft.Json;

namespace OfficeSuite.TagManager.Monetization
{
    /// <summary>
    /// Json class for Monetization configuration since
    /// the data member attributes of the other configurations are not used when deserializing the configuration.
    /// </summary>
    [Serializable]
    public class MonetizationJsonConfig
    {
        /// <summary>
        /// Refer to <see cref="MonetizationConfiguration.PdfModule_Banner_DaysBeforeRedisplay"/>
        /// </summary>
        [JsonProperty(PropertyName = "PdfModule_Banner_DaysBeforeRedisplay", Required = Required.Always)]
        public int PdfModule_Banner_DaysBeforeRedisplay
        {
            // The key is required, so a payload without it fails deserialization instead of taking
            // Default's 7.
            get;
            set;
        }

        /// <summary>
        /// Refer to <see cref="MonetizationConfiguration.PdfModule_TipOldPremium_MaxCountOfViews"/>
        /// </summary>
        [JsonProperty(PropertyName = "PdfModule_TipOldPremium_MaxCountOfViews", Required = Required.Always)]
        public int PdfModule_TipOldPremium_MaxCountOfViews
        {
            // The key is required, so a payload without it fails deserialization instead of taking
            // Default's 2.
            get;
            set;
        }
    }
}
