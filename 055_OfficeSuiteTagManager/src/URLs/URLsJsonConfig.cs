/*
 * JSON model for the four upgrade URLs. Because every property is Required.Always, Json.NET throws
 * if any key is missing or null. A successful deserialization therefore hands the converter four
 * non-null strings, though they may be empty.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace OfficeSuite.TagManager.URLs
{
    [Serializable]
    public class URLsJsonConfig
    {
        [JsonProperty(Required = Required.Always, PropertyName = "PDFExtraModuleUpgrade")]
        public string PDFExtraModuleUpgrade
        {
            get;
            set;
        }

        [JsonProperty(Required = Required.Always, PropertyName = "PDFExtraModuleOneOffUpgrade")]
        public string PDFExtraModuleOneOffUpgrade
        {
            get;
            set;
        }

        [JsonProperty(Required = Required.Always, PropertyName = "PDFExtraUpgrade")]
        public string PDFExtraUpgrade
        {
            get;
            set;
        }

        [JsonProperty(Required = Required.Always, PropertyName = "PDFExtraOneOffUpgrade")]
        public string PDFExtraOneOffUpgrade
        {
            get;
            set;
        }
    }
}
