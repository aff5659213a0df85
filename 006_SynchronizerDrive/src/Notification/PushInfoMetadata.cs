/*
 * JSON metadata of a file-system push, with hyphenated keys. WriteOpsCount and OldName are copied
 * into the raised event, and WriteOpTimestamp may be absent.
 */
using System;
using Newtonsoft.Json;

namespace Synchronizer.Drive.Notification
{
    [Serializable]
    public class PushInfoMetadata
    {
        [JsonProperty(PropertyName = "write-ops-count")]
        public long WriteOpsCount { get; set; }

        [JsonProperty(PropertyName = "write-op-timestamp")]
        public long? WriteOpTimestamp { get; set; }
        
        [JsonProperty(PropertyName = "old-name")]
        public string OldName { get; set; }
    }
}
