/*
 * Parses a push message in two steps: first the outer JSON, then, only when its data type is
 * "filesystem", the payload string as a FilePushInfo. Any other type gives null.
 */
using Newtonsoft.Json;

namespace Synchronizer.Drive.Notification
{
    public class MessageProcessor
    {
        public FilePushInfo Process(string jsonMessage)
        {
            var pushMessage = JsonConvert.DeserializeObject<PushMessage>(jsonMessage);
            
            if (pushMessage.Data.Type == Data.FileSystem)
            {
                return JsonConvert.DeserializeObject<FilePushInfo>(pushMessage.Data.Payload);
            }

            return null;
        }
    }
}
