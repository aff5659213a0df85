/*
 * Immutable description of a locked node, holding its key, cloud name and index node and whether
 * only read access is required.
 */
namespace Synchronizer.Core.Data
{
    public class LockedNodeData
    {
        public LockedNodeData(string key, ulong indexNode, string cloudName, bool onlyReadAccessRequired)
        {
            this.OnlyReadAccessRequired = onlyReadAccessRequired;
            this.CloudName = cloudName;
            this.Key = key;
            this.IndexNode = indexNode;
        }

        public string Key { get; }

        public string CloudName { get; }

        /// <summary>
        /// Declared nullable, but the constructor takes a plain ulong, so this always holds a
        /// value.
        /// </summary>
        public ulong? IndexNode { get; }

        public bool OnlyReadAccessRequired { get; }
    }
}
