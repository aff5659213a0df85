namespace Synchronizer.Common
{
    public class LocalNode : BaseNode, ICopy<LocalNode>
    {
        public LocalNode(ulong indexNode, uint volume, bool isDirectory)
            : base(isDirectory)
        {
            this.IndexNode = indexNode;
            this.Volume = volume;
        }

        public ulong IndexNode { get; set; }

        public uint Volume { get; set; }

        /// <summary>
        /// Null parent means the node sits at the root; IsAtRootLevel depends on this.
        /// </summary>
        public ulong? ParentIndexNode { get; set; }

        public uint? ParentVolume { get; set; }

        /// <summary>
        /// Kept separately from CloudRelativePath and copied as-is, without directory suffix
        /// normalization.
        /// </summary>
        public string LocalRelativePath { get; set; }

        /// <summary>
        /// Copies through the constructor so IndexNode, Volume and IsDirectory match, then the base
        /// fields and parent links.
        /// </summary>
        public LocalNode Copy()
        {
            var node = new LocalNode(this.IndexNode, this.Volume, this.IsDirectory);
            node.CopyFromBase(this);
            node.ParentIndexNode = this.ParentIndexNode;
            node.ParentVolume = this.ParentVolume;
            node.LocalRelativePath = this.LocalRelativePath;

            return node;
        }

        /// <summary>
        /// Determines whether the node(item) is at the Solid folder root level, by checking the presence of the parent in code.
        /// </summary>
        /// <returns>True if the node is at root level, otherwise false.</returns>
        public override bool IsAtRootLevel() => !this.ParentIndexNode.HasValue;
    }
}
