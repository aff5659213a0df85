/*
 * Maps a user profile from JSON, including contact details, profile and cover pictures, the
 * current alias and a list of AliasInfo entries.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace OfficeSuite.BrivoVia.Data
{
    [Serializable]
    public class Profile
    {
        [JsonProperty(PropertyName = "email")]
        public String Email { get; set; }

        [JsonProperty(PropertyName = "name")]
        public String Name { get; set; }

        [JsonProperty(PropertyName = "phoneNumber")]
        public String PhoneNumber { get; set; }

        /// <summary>
        /// Nullable, so a response that omits hasEmail or hasPhoneNumber stays distinguishable from
        /// an explicit false.
        /// </summary>
        [JsonProperty(PropertyName = "hasEmail")]
        public bool? HasEmail { get; set; }

        [JsonProperty(PropertyName = "hasPhoneNumber")]
        public bool? HasPhoneNumber { get; set; }

        [JsonProperty(PropertyName = "profilePic")]
        public String ProfilePic { get; set; }

        [JsonProperty(PropertyName = "currentAlias")]
        public String CurrentAlias { get; set; }

        [JsonProperty(PropertyName = "profileCoverPic")]
        public String ProfileCoverPic { get; set; }

        /// <summary>
        /// The initializer runs before Newtonsoft fills any properties, so a response without
        /// customProfile leaves this false.
        /// </summary>
        [JsonProperty(PropertyName = "customProfile")]
        public bool CustomProfile { get; set; } = false;


        [JsonProperty(PropertyName = "aliases")]
        public List<AliasInfo> Aliases { get; set; }

    }


}
