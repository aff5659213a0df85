/*
 * Immutable description of one local file-system change. It is built either from a notification's
 * event arguments or, for a plain change that is neither a delete nor a rename, from a path and an
 * optional index node.
 */
using Synchronizer.Core.Notifications;

namespace Synchronizer.Core.Data
{
    public class LocalChangeDiscovery
    {
        public LocalChangeDiscovery(LocalInfoEventArgs args)
        {
            this.FullPath = args.FullPath;
            this.OldFullPath = args.OldFullPath;
            this.IsDelete = args.IsDeleted;
            this.IsMoveOrRename = args.IsRenamed;
            this.IndexNode = args.IndexNode;
        }

        /// <summary>
        /// Used when only the path is known, so there is no old path and the change is neither a
        /// delete nor a move or rename.
        /// </summary>
        public LocalChangeDiscovery(string fullPath, ulong? indexNode)
        {
            this.FullPath = fullPath;
            this.OldFullPath = null;
            this.IsDelete = false;
            this.IsMoveOrRename = false;
            this.IndexNode = indexNode;
        }

        public string FullPath { get; }

        public string OldFullPath { get; }

        public ulong? IndexNode { get; }

        public bool IsDelete { get; }

        public bool IsMoveOrRename { get; }
    }
}
