/*
 * JSON model for synchronizer switches. Neither property is required, so a missing key leaves that
 * switch false.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace OfficeSuite.TagManager.Synchronizer
{
    [Serializable]
    public class SynchronizerJsonConfig 
    {
        [JsonProperty(PropertyName = "UsePubNub")]
        public bool UsePubNub
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "UseFirebase")]
        public bool UseFirebase
        {
            get;
            set;
        }
    }
}
