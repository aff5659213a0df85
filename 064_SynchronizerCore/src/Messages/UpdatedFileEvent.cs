/*
 * File event for a cloud file that was updated, with FileEvent's fields.
 */
namespace Synchronizer.Core.Messages
{
    public class UpdatedFileEvent : FileEvent
    {
        public UpdatedFileEvent(string cloudFileKey, string relativePath, long size) : base(cloudFileKey, relativePath, size)
        {
        }
    }
}
