/*
 * Holds the personal-team versus discounted-personal settings as a data contract for the app and
 * as a JSON model for Newtonsoft.Json. Only the trial flag must be present in the JSON. The
 * in-app, discount and group values may be omitted.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace OfficeSuite.TagManager.PDFExtra
{
    [DataContract(Name = "PersonalTeamVsDiscountedPersonalConfiguration", Namespace = "http://quarefen.com")]
    public class PersonalTeamVsDiscountedPersonalConfiguration
    {
        [DataMember(Name = "OneStepStartTrial")]
        public bool OneStepStartTrial { get; set; }

        [DataMember(Name = "PersonalUltimateInApp")]
        public string PersonalUltimateInApp { get; set; }

        [DataMember(Name = "DiscountCode")]
        public string DiscountCode { get; set; }

        [DataMember(Name = "ABTestGroup")]
        public string ABTestGroup { get; set; }

        /// <summary>
        /// Each read returns a fresh instance with OneStepStartTrial false and all three strings
        /// null.
        /// </summary>
        public static PersonalTeamVsDiscountedPersonalConfiguration Default => new PersonalTeamVsDiscountedPersonalConfiguration();
    }

    [System.Serializable]
    public class PersonalTeamVsDiscountedPersonalJsonConfig
    {
        /// <summary>
        /// nameof makes the JSON key the exact property name, so renaming the property also changes
        /// the key that must appear. A missing key throws during deserialization.
        /// </summary>
        [JsonProperty(PropertyName = nameof(OneStepStartTrial), Required = Required.Always)]
        public bool OneStepStartTrial { get; set; }

        [JsonProperty(PropertyName = nameof(PersonalUltimateInApp), Required = Required.Default)]
        public string PersonalUltimateInApp { get; set; }

        [JsonProperty(PropertyName = nameof(DiscountCode), Required = Required.Default)]
        public string DiscountCode { get; set; }

        /// <summary>
        /// This key alone is written in lower camel case, unlike the nameof-based keys above.
        /// </summary>
        [JsonProperty(PropertyName = "abTestGroup", Required = Required.Default)]
        public string ABTestgroup { get; set; }
    }
}
