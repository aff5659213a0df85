using System;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace OfficeSuite.TagManager.StoreInApp
{
    /// <summary>
    /// Describes the UWP multi inApps Json configuration.
    /// </summary>
    [Serializable]
    public class UwpMultiInAppsJsonConfiguration
    {
        /// <summary>
        /// Used to get the inApps.
        /// </summary>
        [JsonProperty("inApps", Required = Required.Always)]
        public IEnumerable<UwpInAppDataJson> InApps
        {
            // The list must be present but may be empty; a JSON null passes the presence check.
            get;
            set;
        }

        /// <summary>
        /// Optional key: when missing, this stays null, while inApps and enableViewMode must be
        /// present.
        /// </summary>
        [JsonProperty("abTestGroup")]
        public string AbTestGroup
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "enableViewMode", Required = Required.Always)]
        public bool EnableViewMode
        {
            get;
            set;
        }
    }
}
