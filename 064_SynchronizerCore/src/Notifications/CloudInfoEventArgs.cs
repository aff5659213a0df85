/*
 * Carries one cloud change notification for a file key in an account. It describes either a plain
 * change or deletion, a rename with its old name, or a move between two parent folders. Each
 * constructor fixes the flags, so at most one of IsDeleted, IsRenamed and IsMoved is true. Fields
 * that don't apply are set to an empty OldName or to null parent ids.
 */
using OfficeSuite.BrivoVia.Data;
using System;

namespace Synchronizer.Core.Notifications
{
    public class CloudInfoEventArgs : EventArgs
    {
        /// <summary>
        /// Used for deletions and plain changes. Passing isDeleted as false leaves every flag
        /// false.
        /// </summary>
        public CloudInfoEventArgs(
            string account,
            string fileKey,
            string name,
            long writeOperationsCount,
            bool isDeleted)
        {
            this.Account = account;
            this.FileKey = fileKey;
            this.Name = name;
            this.WriteOperationsCount = writeOperationsCount;
            this.IsDeleted = isDeleted;
            this.IsRenamed = false;
            this.IsMoved = false;
            this.OldName = string.Empty;
            this.SourceParentFileId = null;
            this.DestinationParentFileId = null;
        }

        /// <summary>
        /// Rename form: IsRenamed is true and oldName is kept. Both parent ids stay null.
        /// </summary>
        public CloudInfoEventArgs(
            string account,
            string fileKey,
            string name,
            long writeOperationsCount,
            string oldName)
        {
            this.Account = account;
            this.FileKey = fileKey;
            this.Name = name;
            this.WriteOperationsCount = writeOperationsCount;
            this.IsDeleted = false;
            this.IsRenamed = true;
            this.IsMoved = false;
            this.OldName = oldName;
            this.SourceParentFileId = null;
            this.DestinationParentFileId = null;
        }

        /// <summary>
        /// Move form: both parent ids are stored, OldName is empty and IsMoved is true.
        /// </summary>
        public CloudInfoEventArgs(
            string account,
            string fileKey,
            string name,
            long writeOperationsCount,
            FileId sourceParentFileId,
            FileId destinationParentFileId)
        {
            this.Account = account;
            this.FileKey = fileKey;
            this.Name = name;
            this.WriteOperationsCount = writeOperationsCount;
            this.SourceParentFileId = sourceParentFileId;
            this.DestinationParentFileId = destinationParentFileId;
            this.OldName = string.Empty;
            this.IsDeleted = false;
            this.IsRenamed = false;
            this.IsMoved = true;
        }

        public string Account { get; }

        public string FileKey { get; }

        public string Name { get; }

        public bool IsDeleted { get; }

        public bool IsRenamed { get; }

        public bool IsMoved { get; }

        public long WriteOperationsCount { get; }

        public string OldName { get; }

        public FileId SourceParentFileId { get; }

        public FileId DestinationParentFileId { get; }
    }
}
