/*
 * Describes one local file-system change by full path: a rename carrying the old path, a change
 * carrying only the new path, or a deletion. The first two forms also carry an optional file
 * index, which IsReliable uses to judge the event.
 */
namespace Synchronizer.Core.Notifications
{
    using System;
    public class LocalInfoEventArgs : EventArgs
    {
        /// <summary>
        /// Stays null for deletions. For the other two forms it holds whatever the caller passed,
        /// possibly null.
        /// </summary>
        private readonly ulong? index;

        public LocalInfoEventArgs(string path, ulong? indexNode, string oldPath)
        {
            this.FullPath = path;
            this.OldFullPath = oldPath;
            this.IsRenamed = true;
            this.IsDeleted = false;
            this.index = indexNode;
        }

        public LocalInfoEventArgs(string path, ulong? indexNode)
        {
            this.FullPath = path;
            this.OldFullPath = null;
            this.IsRenamed = false;
            this.IsDeleted = false;
            this.index = indexNode;
        }

        public LocalInfoEventArgs(string deletedPath)
        {
            this.FullPath = deletedPath;
            this.OldFullPath = null;
            this.index = null;
            this.IsRenamed = false;
            this.IsDeleted = true;
        }

        public string FullPath { get; }

        public bool IsRenamed { get; }

        public bool IsDeleted { get; }

        public ulong? IndexNode => this.index;

        /// <summary>
        /// Created and changed items share one constructor, so both read as Changed.
        /// </summary>
        public LocalChangeType ChangeType => this.IsDeleted ? LocalChangeType.Deleted : this.IsRenamed ? LocalChangeType.Renamed : LocalChangeType.Changed;

        public string OldFullPath { get; }

        /// <summary>
        /// Deletions count as reliable without an index. A rename or change is reliable only when
        /// an index was supplied.
        /// </summary>
        public bool IsReliable
        {
            get
            {
                if (this.IsDeleted)
                {
                    return true;
                }
                else
                {
                    return this.IndexNode.HasValue;
                }
            }
        }
    }
}
