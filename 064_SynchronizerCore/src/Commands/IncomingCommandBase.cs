/*
 * Shared helpers for commands that apply a cloud change to the local disk. Each command holds the
 * cloud node it acts on and a name adjuster for Windows paths. When a destination path is already
 * occupied, ProcessExistingLocalPath either throws NodeSpoiledException or, if that local path is
 * pending as too long, records the cloud node as pending with an inaccessible local path.
 * DeleteLocalCore removes a local item and its synced record, or queues it as locked when the
 * shell reports a sharing violation.
 */
using QuareFen.Core.Contracts.Interfaces;
using NativeWrappers.FileOperation.Exceptions;
using Synchronizer.Common;
using Synchronizer.Common.Extensions;
using Synchronizer.Core.Data;
using Synchronizer.Core.Exceptions;
using Synchronizer.Core.NameAdjustment;
using Synchronizer.Core.Synchronization;
using Synchronizer.FileSystem;
using Synchronizer.Storage.Contracts;
using Synchronizer.Storage.Data;
using Synchronizer.Storage.Enumerations;
using System.IO;

namespace Synchronizer.Core.Commands
{
    public abstract class IncomingCommandBase : SyncCommandBase
    {
        protected readonly CloudNode cloudNode;

        protected readonly WindowsFileNameAdjustment windowsAdjustment;

        protected IncomingCommandBase(ISyncedNodeRepository syncedNodeRepository, IFileSystemFacade fileSystemFacade, IPendingNodeRepository pendingNodeRepository, ILogger logger, ISyncUser syncUser, WindowsFileNameAdjustment windowsAdjustment, CloudNode cloudNode) : base(syncedNodeRepository, fileSystemFacade, pendingNodeRepository, logger, syncUser)
        {
            this.cloudNode = cloudNode;
            this.windowsAdjustment = windowsAdjustment;
        }

        /// <summary>
        /// Keeps the directory of path and replaces only the last segment, so 'a\b\old.txt' with
        /// 'new.txt' gives 'a\b\new.txt'. When GetDirectoryName returns null, it becomes an empty
        /// string and the result is newName alone.
        /// </summary>
        protected string ChangeFileName(string path, string newName)
        {
            return Path.Combine(Path.GetDirectoryName(path) ?? string.Empty, newName);
        }

        protected void ProcessExistingLocalPath(CloudNode node, string localRelativePath)
        {
            PendingLocalNode pendingLocalNode = pendingNodeRepository.GetPendingLocalNode(localRelativePath);

            // A missing pending entry or any reason other than TooLong means the path is genuinely
            // occupied, so the command stops with NodeSpoiledException.
            if (pendingLocalNode == null || pendingLocalNode.Reason != PendingLocalReason.TooLong)
            {
                throw new NodeSpoiledException("File exists on cloud operation destination path.");
            }

            AddPendingCloudNodeNotAccessibleLocalPath(node, localRelativePath);
        }

        /// <summary>
        /// Returns true when the item was removed. Returns false after a sharing violation, having
        /// added the item to the locked list with its key and index node.
        /// </summary>
        protected bool DeleteLocalCore(string fullPath, string key, ulong indexNode)
        {
            try
            {
                fileSystemFacade.MoveToRecycleBinOrDelete(fullPath);

                RemoveFromPendingLocalNode(fullPath, false);
            }
            catch (ShellOperationException e) when (e.IsSharingViolation())
            {
                AddToPendingLocked(fullPath, new LockedNodeData(key, indexNode, Path.GetFileName(fullPath), false));
                return false;
            }

            // The synced record is deleted only after the file-system removal succeeded, so a
            // locked item keeps its record. With a null key only the disk removal and pending
            // cleanup happen.
            if (key != null)
            {
                syncedNodeRepository.DeleteNodeRecursive(key);
            }

            return true;
        }

        protected void AddPendingCloudNodeNotAccessibleLocalPath(CloudNode node, string notAccessibleLocalRelativePath)
        {
            // Upserts by cloud key: it inserts a fresh entry when none exists. Otherwise it
            // overwrites name, reason and path and clears IsErrorResolved, leaving Size and other
            // fields as stored.
            PendingCloudNode pendingCloudNode = pendingNodeRepository.GetPendingCloudNode(node.Key);

            if (pendingCloudNode == null)
            {
                PendingCloudNode newPendingCloudNode = new PendingCloudNode
                {
                    Name = node.Name,
                    CloudNodeKey = node.Key,
                    IsErrorResolved = false,
                    NotAccessibleLocalRelativePath = notAccessibleLocalRelativePath,
                    Size = null,
                    Reason = PendingCloudReason.NotAccessibleLocalPath
                };

                pendingNodeRepository.Insert(newPendingCloudNode);
            }
            else
            {
                pendingCloudNode.Name = node.Name;
                pendingCloudNode.Reason = PendingCloudReason.NotAccessibleLocalPath;
                pendingCloudNode.NotAccessibleLocalRelativePath = notAccessibleLocalRelativePath;
                pendingCloudNode.IsErrorResolved = false;
                pendingNodeRepository.Update(pendingCloudNode);
            }
        }
    }
}
