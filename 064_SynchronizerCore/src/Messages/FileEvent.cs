/*
 * Base message for a file change, holding a cloud key, a relative path and a size. AddedFileEvent
 * and UpdatedFileEvent add nothing to it.
 */
namespace Synchronizer.Core.Messages
{
    public class FileEvent
    {
        public FileEvent(string cloudFileKey, string relativePath, long size)
        {
            this.CloudFileKey = cloudFileKey;
            this.RelativePath = relativePath;
            this.Size = size;
        }

        public string CloudFileKey { get; }

        public string RelativePath { get; }

        public long Size { get; }
    }
}
