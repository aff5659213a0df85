/*
 * Carries list request options (cursor, order and page size) mapped to JSON; an unset Size is
 * written as 0.
 */
using Newtonsoft.Json;
using System;

namespace OfficeSuite.BrivoVia.Data
{
    [Serializable]
    public class ListOptions
    {
        [JsonProperty(PropertyName = "cursor")]
        public string Cursor { get; set; }
        [JsonProperty(PropertyName = "order")]
        public string Order { get; set; }
        [JsonProperty(PropertyName = "size")]
        public int Size { get; set; }
    }
}
