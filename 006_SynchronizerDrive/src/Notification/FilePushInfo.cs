/*
 * JSON payload of a file-system push, parsed by MessageProcessor. Action holds the raw string that
 * MSCNotificationListener maps to a NotificationAction, and File picks the file or directory
 * variant. Metadata supplies the write count and old name for the event.
 */
using System;
using Newtonsoft.Json;
using OfficeSuite.BrivoVia.Data;

namespace Synchronizer.Drive.Notification
{
    [Serializable]
    public class FilePushInfo
    {
        [JsonProperty(PropertyName = "action")]
        public string Action { get; set; }

        [JsonProperty(PropertyName = "entry")]
        public FileId Entry { get; set; }
        
        [JsonProperty(PropertyName = "srcParent")]
        public FileId SrcParent { get; set; }
        
        [JsonProperty(PropertyName = "dstParent")]
        public FileId DstParent { get; set; }
        
        [JsonProperty(PropertyName = "date")]
        public long Date { get; set; }
        
        [JsonProperty(PropertyName = "metadata")]
        public PushInfoMetadata Metadata { get; set; }

        [JsonProperty(PropertyName = "file")]
        public bool File { get; set; }
    }
}
