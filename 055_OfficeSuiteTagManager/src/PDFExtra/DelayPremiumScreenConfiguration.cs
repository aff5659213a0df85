/*
 * Holds the delay-premium-screen setting in two shapes. One is a data contract used by the app,
 * and the other is a JSON model read through Newtonsoft.Json.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace OfficeSuite.TagManager.PDFExtra
{
    [DataContract(Name = "DelayPremiumScreenConfiguration", Namespace = "http://quarefen.com")]
    public class DelayPremiumScreenConfiguration
    {
        [DataMember(Name = "Delay")]
        public bool Delay { get; set; }

        [DataMember(Name = "ABTestGroup")]
        public string ABTestGroup { get; set; }

        /// <summary>
        /// Each read builds a new instance, leaving Delay false and ABTestGroup null.
        /// </summary>
        public static DelayPremiumScreenConfiguration Default => new DelayPremiumScreenConfiguration();
    }

    [System.Serializable]
    public class DelayPremiumScreenJsonConfig
    {
        [JsonProperty(PropertyName = "Delay", Required = Required.Always)]
        public bool Delay { get; set; }

        /// <summary>
        /// Optional key: when it is absent, ABTestgroup stays null.
        /// </summary>
        [JsonProperty(PropertyName = "abTestGroup", Required = Required.Default)]
        public string ABTestgroup { get; set; }
    }
}
