using Newtonsoft.Json;
using System;

namespace OfficeSuite.BrivoVia.Data
{
    /// <summary>
    /// Result of a blob update: a result code and the server timestamp.
    /// </summary>
    [Serializable]
    public class BinUpdateResult             
    {
        [JsonProperty(PropertyName = "resultCode")]
        public ResultCode ResultCode { get; set; }

        [JsonProperty(PropertyName = "timestamp")]
        public long Timestamp { get; set; }
    }

    /// <summary>
    /// Stored key/value pair; the timestamp comes from the server as a long.
    /// </summary>
    [Serializable]
    public class Blob
    {
        [JsonProperty(PropertyName = "key")]
        public String Key { get; set; }

        [JsonProperty(PropertyName = "value")]
        public String Value { get; set; }

        [JsonProperty(PropertyName = "timestamp")]
        public long Timestamp { get; set; }
    }
}
