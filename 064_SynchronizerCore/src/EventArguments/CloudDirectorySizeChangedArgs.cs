/*
 * Event data carrying a cloud directory's key and its size, which may be null.
 */
namespace Synchronizer.Core.EventArguments
{
    public class CloudDirectorySizeChangedArgs : CloudDirectoryBaseArgs
    {
        public CloudDirectorySizeChangedArgs(string key, long? size) : base(key)
        {
            Key = key;
            Size = size;
        }

        public long? Size { get; set; }
    }
}
