/*
 * Maps the JSON key autoSaveEnabled to a bool. An explicit null fails deserialization, and a
 * missing key leaves false.
 */
using Newtonsoft.Json;
using System;

namespace OfficeSuite.TagManager.Collaboration
{
    [Serializable]
    public class AutoSaveJsonConfiguration
    {
        [JsonProperty(PropertyName = "autoSaveEnabled", Required = Required.DisallowNull)]
        public bool AutoSaveEnabled { get; set; }
    }
}
