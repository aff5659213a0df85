/*
 * File event for a cloud file that was added, with FileEvent's fields.
 */
namespace Synchronizer.Core.Messages
{
    public class AddedFileEvent : FileEvent
    {
        public AddedFileEvent(string cloudFileKey, string relativePath, long size) : base(cloudFileKey, relativePath, size)
        {
        }
    }
}
