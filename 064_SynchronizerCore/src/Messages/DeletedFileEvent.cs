/*
 * Message naming the cloud file key of one deleted file.
 */
namespace Synchronizer.Core.Messages
{
    public class DeletedFileEvent
    {
        public DeletedFileEvent(string cloudFileKey)
        {
            this.CloudFileKey = cloudFileKey;
        }

        public string CloudFileKey { get; private set; }
    }
}
