/*
 * Event data for a new cloud directory: name, parent key, nullable size and nullable write
 * timestamp on top of the base key, all publicly settable.
 */
namespace Synchronizer.Core.EventArguments
{
    public class CloudDirectoryNewArgs : CloudDirectoryBaseArgs
    {
        public CloudDirectoryNewArgs(string key, string name, long? size, 
            string parentKey, long? writeOpTimestamp) : base(key)
        {
            // Assigns Key again after the base constructor; the value is the same.
            Key = key;
            Name = name;
            Size = size;
            ParentKey = parentKey;
            WriteOpTimestamp = writeOpTimestamp;
        }

        public string ParentKey { get; set; }

        public string Name { get; set; }

        public long? Size { get; set; }

        public long? WriteOpTimestamp { get; set; }
    }
}
