/*
 * Abstract base for cloud directory event data, holding a directory key that stays settable.
 */
namespace Synchronizer.Core.EventArguments
{
    public abstract class CloudDirectoryBaseArgs
    {
        public CloudDirectoryBaseArgs(string key)
        {
            Key = key;
        }

        public string Key { get; set; }
    }
}
