/*
 * JSON form of the in-app data; Newtonsoft.Json deserialization fails when inApp or abTestGroup is
 * missing or null.
 */
using Newtonsoft.Json;
using System;

namespace OfficeSuite.TagManager
{
    [Serializable]
    public class StoreInAppJsonConfiguration
    {
        [JsonProperty("inApp", Required = Required.Always)]
        public string InApp { get; set; }

        [JsonProperty("abTestGroup", Required = Required.Always)]
        public string AbTestGroup { get; set; }
    }
}
