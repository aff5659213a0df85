/*
 * Event data marking a cloud directory up to date, with an optional read-only write-operation
 * timestamp.
 */
namespace Synchronizer.Core.EventArguments
{
    public class CloudDirectoryUpToDateArgs : CloudDirectoryBaseArgs
    {
        public CloudDirectoryUpToDateArgs(string key, long? writeOperationTimestamp) : base(key)
        {
            WriteOperationTimestamp = writeOperationTimestamp;
        }

        public long? WriteOperationTimestamp { get; }
    }
}
