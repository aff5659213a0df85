/*
 * Holds replacement in-app identifiers for yearly, team and ultimate plans plus an A/B test group.
 * It has a data contract for the app and a JSON model for Newtonsoft.Json.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace OfficeSuite.TagManager.PDFExtra
{
    [DataContract(Name = "ReplaceInAppsConfiguration", Namespace = "http://quarefen.com")]
    public class ReplaceInAppsConfiguration
    {
        [DataMember(Name = "InAppYearly")]
        public string InAppYearly { get; set; }

        [DataMember(Name = "InAppYearlyTeam")]
        public string InAppYearlyTeam { get; set; }

        [DataMember(Name = "InAppUltimatePersonal")]
        public string InAppUltimatePersonal { get; set; }

        [DataMember(Name = "InAppUltimateTeam")]
        public string InAppUltimateTeam { get; set; }

        [DataMember(Name = "ABTestGroup")]
        public string ABTestGroup { get; set; }

        /// <summary>
        /// Each read builds a new instance in which all five strings are null.
        /// </summary>
        public static ReplaceInAppsConfiguration Default => new ReplaceInAppsConfiguration();
    }

    [System.Serializable]
    public class ReplaceInAppsJsonConfig
    {
        /// <summary>
        /// Every key in this model is Required.Default. An empty JSON object therefore deserializes
        /// without error, with every property left null.
        /// </summary>
        [JsonProperty(PropertyName = "InAppYearly", Required = Required.Default)]
        public string InAppYearly { get; set; }

        [JsonProperty(PropertyName = "InAppYearlyTeam", Required = Required.Default)]
        public string InAppYearlyTeam { get; set; }

        [JsonProperty(PropertyName = "InAppUltimatePersonal", Required = Required.Default)]
        public string InAppUltimatePersonal { get; set; }

        [JsonProperty(PropertyName = "InAppUltimateTeam", Required = Required.Default)]
        public string InAppUltimateTeam { get; set; }

        /// <summary>
        /// This JSON key is lower camel case while the others match their property names. The
        /// property itself is spelled ABTestgroup, not ABTestGroup.
        /// </summary>
        [JsonProperty(PropertyName = "abTestGroup", Required = Required.Default)]
        public string ABTestgroup { get; set; }
    }
}
