using System;

using Newtonsoft.Json;

namespace OfficeSuite.TagManager.PDFExtra
{
    /// <summary>
    /// Describes a info list of inapps.
    /// </summary>
    [Serializable]
    public class UwpPdfExtraInAppsJsonConfig
    {
        /// <summary>
        /// Used to get the personal in-app.
        /// </summary>
        [JsonProperty(PropertyName = "personalInApp", Required = Required.Always)]
        public string PersonalInApp
        {
            // All four ids are Required.Always; a payload missing any one fails deserialization as
            // a whole.
            get;
            set;
        }

        /// <summary>
        ///  Used to get the team in-app.
        /// </summary>
        [JsonProperty(PropertyName = "teamInApp", Required = Required.Always)]
        public string TeamInApp
        {
            get;
            set;
        }

        /// <summary>
        ///  Used to get the one-off in-app.
        /// </summary>
        [JsonProperty(PropertyName = "oneOffInApp", Required = Required.Always)]
        public string OneOffInApp
        {
            get;
            set;
        }

        /// <summary>
        ///  Used to get the ultimate in-app.
        /// </summary>
        [JsonProperty(PropertyName = "ultimateInApp", Required = Required.Always)]
        public string UltimateInApp
        {
            get;
            set;
        }
    }
}
