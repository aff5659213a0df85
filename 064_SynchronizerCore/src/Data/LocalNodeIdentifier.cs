/*
 * Immutable snapshot that identifies a local node by index node, parent index node and full path,
 * and also records its size, checksum and modification time. IOutgoingCommandsFactory builds its
 * cloud-side commands from this type.
 */
using System;

namespace Synchronizer.Core.Data
{
    public class LocalNodeIdentifier
    {
        /// <summary>
        /// Values are stored exactly as given, with no checks or normalization.
        /// </summary>
        public LocalNodeIdentifier(ulong indexNode, ulong parentIndexNode, string fullPath, long size, string checksum, DateTime dateModified, bool allowDifferentParentName)
        {
            this.IndexNode = indexNode;
            this.ParentIndexNode = parentIndexNode;
            this.FullPath = fullPath;
            this.Size = size;
            this.DateModified = dateModified;
            this.AllowDifferentParentName = allowDifferentParentName;
            this.Checksum = checksum;
        }

        public ulong IndexNode { get; }

        public ulong ParentIndexNode { get; }

        public string FullPath { get; }

        public long Size { get; }

        public bool AllowDifferentParentName { get; }

        public string Checksum { get; }

        public DateTime DateModified { get; }
    }
}
