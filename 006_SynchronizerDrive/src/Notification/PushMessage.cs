/*
 * Outer JSON envelope of a push message. MessageProcessor reads only Data, whose type decides
 * whether the payload is parsed further.
 */
using System;
using Newtonsoft.Json;

namespace Synchronizer.Drive.Notification
{
    [Serializable]
    public class PushMessage
    {
        [JsonProperty(PropertyName = "priority")]
        public string Priority { get; set; }
        
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        
        [JsonProperty(PropertyName = "data")]
        public Data Data { get; set; }
    }
}
