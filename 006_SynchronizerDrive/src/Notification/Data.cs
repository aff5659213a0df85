/*
 * JSON shape of a push message's data: a type tag and a payload string. MessageProcessor parses
 * the payload only when the type is "filesystem".
 */
using System;
using Newtonsoft.Json;

namespace Synchronizer.Drive.Notification
{
    [Serializable]
    public class Data
    {
        public const string FileSystem = "filesystem";
        public const string Contact = "contact";
        public const string Chat = "chat";

        [JsonProperty(PropertyName = "payload")]
        public string Payload { get; set; }
        
        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }
    }
}
