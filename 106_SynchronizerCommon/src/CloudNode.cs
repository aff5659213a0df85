namespace Synchronizer.Common
{
    public class CloudNode : BaseNode, ICopy<CloudNode>
    {
        public CloudNode(string key, bool isDirectory)
            : base(isDirectory)
        {
            this.Key = key;
        }

        /// <summary>
        /// Read-only identity; Copy passes it to the constructor so the copy shares the key.
        /// </summary>
        public string Key { get; }

        public string ParentKey { get; set; }

        public string HeadRevision { get; set; }

        public long? WriteOperationTimestamp { get; set; }

        /// <summary>
        /// Same test as IsAtRootLevel; both treat a null ParentKey as the root.
        /// </summary>
        public bool IsParentRoot => this.ParentKey == null;

        /// <summary>
        /// Copies base fields and the cloud-only parent, revision and timestamp.
        /// </summary>
        public CloudNode Copy()
        {
            var node = new CloudNode(this.Key, this.IsDirectory);
            node.CopyFromBase(this);
            node.ParentKey = this.ParentKey;
            node.HeadRevision = this.HeadRevision;
            node.WriteOperationTimestamp = this.WriteOperationTimestamp;
            return node;
        }

        /// <summary>
        /// Determines whether the node(item) is at the Solid folder root level, by checking the presence of the parent in code.
        /// </summary>
        /// <returns>True if the node is at root level, otherwise false.</returns>
        public override bool IsAtRootLevel() => this.ParentKey == null;

        public override string ToString()
        {
            return this.Name + " : " + this.Key;
        }
    }
}
