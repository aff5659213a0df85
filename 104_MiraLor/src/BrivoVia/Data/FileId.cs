/*
 * Identifies a file by account and key as a JSON-mapped record; Parent is another FileId, so an
 * identifier can carry a chain of parent identifiers.
 */
using Newtonsoft.Json;
using System;

namespace OfficeSuite.BrivoVia.Data
{
    [Serializable]
    public class FileId
    {
        [JsonProperty(PropertyName = "account")]
        public String Account { get; set; }

        [JsonProperty(PropertyName = "key")]
        public String Key { get; set; }

        [JsonProperty(PropertyName = "parent")]
        public FileId Parent { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
    }
}
