using System.Runtime.Serialization;

namespace OfficeSuite.TagManager.PDFExtra
{
    /// <summary>
    /// Describes the skip premium features screen configuration.
    /// </summary>
    [DataContract(Name = "SkipPremiumFeaturesScreenConfiguration", Namespace = "http://quarefen.com")]
    public class SkipPremiumFeaturesScreenConfiguration
    {
        /// <summary>
        /// Used to keep a default configuration.
        /// </summary>
        public static SkipPremiumFeaturesScreenConfiguration Default => new();

        /// <summary>
        /// Default sets nothing, so this starts false and ABTestGroup starts null.
        /// </summary>
        [DataMember(Name = "IsEnabled")]
        public bool IsEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// Keeps the A/B test group, or null.
        /// </summary>
        [DataMember(Name = "ABTestGroup")]
        public string ABTestGroup
        {
            get;
            set;
        }
    }
}
