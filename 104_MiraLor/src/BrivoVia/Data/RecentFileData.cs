/*
 * JSON model of one recent-file entry: timestamp, MIME type, name, size, URI, and favourite,
 * shared and directory flags. Any JSON keys it does not map are kept, so a read-then-write round
 * trip does not drop them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OfficeSuite.BrivoVia.Data
{
    public class RecentFileData
    {
        /// <summary>
        /// Newtonsoft fills this with every JSON property that has no matching member and writes
        /// them back out on serialization.
        /// </summary>
        [JsonExtensionData] private IDictionary<string, JToken> _additionalData;

        public RecentFileData()
        {
            // Created here so a new instance has an empty, non-null bag before any
            // deserialization.
            _additionalData = new Dictionary<string, JToken>();
        }

        [JsonProperty(PropertyName = "timestamp")]
        public long Timestamp { get; set; }
        [JsonProperty(PropertyName = "mimetype")]
        public string MimeType { get; set; }
        [JsonProperty(PropertyName = "name")]
        public string FileName { get; set; }
        [JsonProperty(PropertyName = "filesize")]
        public long FileSize { get; set; }
        [JsonProperty(PropertyName = "uri")]
        public string Uri { get; set; }
        [JsonProperty(PropertyName = "isFavourite")]
        public bool IsFavourite { get; set; }
        [JsonProperty(PropertyName = "from")]
        public string From { get; set; }
        [JsonProperty(PropertyName = "isShared")]
        public bool IsShared { get; set; }
        [JsonProperty(PropertyName = "isDirectory")]
        public bool IsDirectory { get; set; }
    }
}
