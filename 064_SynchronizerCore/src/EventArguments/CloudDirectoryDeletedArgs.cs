/*
 * Event data for a deleted cloud directory, carrying only the key.
 */
namespace Synchronizer.Core.EventArguments
{
    public class CloudDirectoryDeletedArgs : CloudDirectoryBaseArgs
    {
        public CloudDirectoryDeletedArgs(string key) : base(key)
        {
        }
    }
}
