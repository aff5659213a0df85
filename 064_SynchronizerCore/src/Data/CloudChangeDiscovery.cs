/*
 * Immutable record of one cloud change notice, holding the changed node's key and whether it was
 * deleted.
 */
namespace Synchronizer.Core.Data
{
    public class CloudChangeDiscovery
    {
        public CloudChangeDiscovery(string key, bool isDelete)
        {
            this.Key = key;
            this.IsDelete = isDelete;
        }

        public string Key { get; }

        public bool IsDelete { get; }
    }
}
