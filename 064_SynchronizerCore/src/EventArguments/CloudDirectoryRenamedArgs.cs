/*
 * Event data giving a cloud directory's key and its new name.
 */
namespace Synchronizer.Core.EventArguments
{
    public class CloudDirectoryRenamedArgs : CloudDirectoryBaseArgs
    {
        public CloudDirectoryRenamedArgs(string key, string name) : base(key)
        {
            Name = name;
        }

        public string Name { get; set; }
    }
}
