/*
 * Wraps SyncedNodeRepository and converts rows to and from SyncedNode. It publishes an event after
 * each write the store accepts. Reads return null when the store has no matching row. Inserting a
 * file publishes AddedFileEvent. Updating a file publishes UpdatedFileEvent. Updating a directory
 * publishes DirectoryRenamedEvent only if its relative path changed. Deletions publish
 * DeletedFileEvent or DeletedFilesEvent, and clearing the store publishes DeletedAllEvent. File
 * events carry a relative path looked up from the store after the write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Synchronizer.Common;
using Synchronizer.Common.Events;
using Synchronizer.Core.Messages;
using Synchronizer.FileSystem;
using Synchronizer.Storage.Contracts;
using Synchronizer.Storage.Converters;
using Synchronizer.Storage.Data;
using Synchronizer.Storage.Repository;
using QuareFen.Core.Contracts.Interfaces;

namespace Synchronizer.Core.Storage
{
    public class SyncedNodeObservableRepository : ISyncedNodeRepository
    {
        /// <summary>
        /// ToNode maps rows for every read; FromNode maps nodes for every write.
        /// </summary>
        private readonly DbSyncedNodeConverter nodeConverter;
        private readonly SyncedNodeRepository repository;
        private readonly ILogger logger;
        /// <summary>
        /// Each publish follows its repository call, so a write that throws publishes nothing.
        /// </summary>
        private readonly IEventPublisher eventPublisher;

        public SyncedNodeObservableRepository(
            SyncedNodeRepository repository,
            DbSyncedNodeConverter nodeConverter,
            IEventPublisher eventPublisher,
            ILogger logger)
        {
            this.nodeConverter = nodeConverter;
            this.repository = repository;
            this.eventPublisher = eventPublisher;
            this.logger = logger;
        }

        public IReadOnlyCollection<SyncedNode> GetNodesByParentKey(string parentKey)
        {
            // The converter is passed as a delegate so the repository maps each row it returns.
            return repository.GetNodesByParentKey(
                parentKey: parentKey,
                nodeConverter: (dbNode) => this.nodeConverter.ToNode(dbNode));
        }

        public SyncedNode GetNode(ulong indexNode)
        {
            var dbNode = repository.GetNode(indexNode);
            // A missing row yields null; the converter is never called with null.
            return dbNode == null ? null : nodeConverter.ToNode(dbNode);
        }

        public SyncedNode GetNode(string key)
        {
            var dbNode = repository.GetNode(key);
            return dbNode == null ? null : nodeConverter.ToNode(dbNode);
        }

        public SyncedNode GetNodeByRelativeLocalPath(string relativePath)
        {
            var dbNode = repository.GetNodeByRelativeLocalPath(relativePath);
            return dbNode == null ? null : nodeConverter.ToNode(dbNode);
        }

        public bool DeleteNodeRecursive(string key)
        {
            // The repository returns every removed row, directories included.
            var success = DeletedNodeRecursiveCore(key, out IReadOnlyCollection<DbSyncedNode> deletedNodes);

            if (success)
            {
                // Only file rows contribute, so deleting a folder holding two files publishes
                // their two cloud keys. A folder holding no files still publishes, with an empty
                // list.
                var message = new DeletedFilesEvent(deletedNodes
                    .Where(dbNode => !dbNode.IsDirectory)
                    .Select(dbNode => dbNode.CloudNodeKey).ToList());
                eventPublisher.Publish(message);
            }

            return success;
        }

        public bool DeleteFileNode(ulong indexNode)
        {
            var dbNode = repository.GetNode(indexNode);
            // A missing row passes this check; the deletion is still attempted and its result
            // returned.
            if (dbNode != null && dbNode.IsDirectory)
            {
                throw new ArgumentException("Node passed to DeleteFileNode is directory");
            }

            // The event uses the key of the row the repository actually removed.
            var success = repository.DeleteNode(indexNode, out var deletedDbNode);

            if (success)
            {
                var message = new DeletedFileEvent(deletedDbNode.CloudNodeKey);
                eventPublisher.Publish(message);
            }

            return success;
        }

        public string GetRelativeLocalPath(string nodeKey)
        {
            return repository.GetRelativeLocalPath(nodeKey);
        }

        public void InsertNode(SyncedNode node)
        {
            var newNode = nodeConverter.FromNode(node);
            InsertNodeCore(newNode);
        }

        public void InsertOrReplaceNode(SyncedNode node)
        {
            var newNode = nodeConverter.FromNode(node);
            // Existence is checked by cloud key, and that decides whether an added or an updated
            // event follows.
            var contains = repository.Contains(newNode.CloudNodeKey);
            if (contains)
            {
                UpdateNodeCore(newNode);
            }
            else
            {
                InsertNodeCore(newNode);
            }
        }

        public void UpdateNode(SyncedNode node, bool updatePreviousParentWriteTimestamp = false)
        {
            var newNode = nodeConverter.FromNode(node);
            // The timestamp flag is passed through unchanged to the repository update.
            UpdateNodeCore(newNode, updatePreviousParentWriteTimestamp);
        }

        public void DeleteAll()
        {
            repository.DeleteAll();
            // Published only after the store is cleared.
            eventPublisher.Publish(new DeletedAllEvent());
        }

        public SyncedNode GetNodeByParentKeyAndLocalNameCaseInsensitive(string parentKey, string name)
        {
            var dbNode = repository.GetNodeByParentKeyAndLocalNameCaseInsensitive(parentKey, name);
            return dbNode == null ? null : nodeConverter.ToNode(dbNode);
        }

        public SyncedNode GetNodeByParentKeyAndCloudName(string parentKey, string name)
        {
            var dbNode = repository.GetNodeByParentKeyAndCloudName(parentKey, name);
            return dbNode == null ? null : nodeConverter.ToNode(dbNode);
        }

        public SyncedNode GetNodeByChecksum(string checksum)
        {
            var dbNode = repository.GetNodeByChecksum(checksum);
            return dbNode == null ? null : nodeConverter.ToNode(dbNode);
        }

        public bool TryGetWriteOperationTimestamp(string nodeKey, out long? writeOperationTimestamp)
        {
            return repository.TryGetWriteOperationTimestamp(nodeKey, out writeOperationTimestamp);
        }

        public void UpdateWriteOperationTimestamp(string nodeKey, long? value, bool updateParents)
        {
            repository.UpdateWriteOperationTimestamp(nodeKey, value, updateParents);
        }

        public bool ContainsNode(string cloudKey)
        {
            return repository.Contains(cloudKey);
        }

        public void UpdateDataForMovedRootFolder(
            string newPath,
            ulong newIndexNode,
            uint newVolume,
            Dictionary<string, ulong> relativePathIndexDictionary)
        {
            repository.UpdateDataForMovedRootFolder(
                newPath,
                newIndexNode,
                newVolume,
                relativePathIndexDictionary);
        }

        public void UpdateNodes(IEnumerable<SyncedNode> nodesToUpdate, bool updatePreviousParentWriteTimestamp)
        {
            var list = new List<(DbSyncedNode, string)>(nodesToUpdate.Count());
            foreach (var syncedNode in nodesToUpdate)
            {
                var newNode = nodeConverter.FromNode(syncedNode);
                // For directories the old path is captured before the batch update so a rename can
                // be detected. Files get an empty string, since their path is read only after the
                // update.
                var oldPath = newNode.IsDirectory ? repository.GetRelativeLocalPath(newNode.CloudNodeKey) : string.Empty;
                list.Add((newNode, oldPath));
            }

            var nodes = list.Select((entity) => entity.Item1).ToList();
            // One batch call for all nodes; every event is published afterwards.
            repository.UpdateNodes(nodes, updatePreviousParentWriteTimestamp);

            foreach (var tuple in list)
            {
                if (tuple.Item1.IsDirectory)
                {
                    // Read after the batch, so it reflects the stored parent and name.
                    var newPath = repository.GetRelativeLocalPath(tuple.Item1.CloudNodeKey);
                    SendDirectoryRenamedEventIfPathChanged(tuple.Item2, newPath);
                }
                else
                {
                    // Every file in the batch gets an update event, whether or not anything
                    // changed.
                    var message = CreateUpdatedFileEvent(tuple.Item1);
                    eventPublisher.Publish(message);
                }
            }
        }

        private bool DeletedNodeRecursiveCore(string key, out IReadOnlyCollection<DbSyncedNode> deletedNodes)
        {
            try
            {
                return repository.DeleteNodeRecursive(key, out deletedNodes);
            }
            catch (Exception ex)
            {
                // The failure is logged as a warning and rethrown, so the caller sees it and no
                // event is sent.
                logger.LogWarn("Error deleting node recursive from DB", ex);
                throw;
            }
        }

        private AddedFileEvent CreateAddedFileEvent(DbSyncedNode dbSyncedNode)
        {
            // The path is read from the store by cloud key, so this must run after the row is
            // written.
            var relativePath = repository.GetRelativeLocalPath(dbSyncedNode.CloudNodeKey);
            var message = new AddedFileEvent(dbSyncedNode.CloudNodeKey, relativePath, dbSyncedNode.Size);
            return message;
        }

        private UpdatedFileEvent CreateUpdatedFileEvent(DbSyncedNode dbSyncedNode)
        {
            var relativePath = repository.GetRelativeLocalPath(dbSyncedNode.CloudNodeKey);
            var message = new UpdatedFileEvent(dbSyncedNode.CloudNodeKey, relativePath, dbSyncedNode.Size);
            return message;
        }

        private void SendMessages(DbSyncedNode oldNode, DbSyncedNode newNode)
        {
            if (newNode.IsDirectory)
            {
                return;
            }

            if (oldNode != null)
            {
                var message = CreateUpdatedFileEvent(newNode);
                eventPublisher.Publish(message);
            }
            else
            {
                var message = CreateAddedFileEvent(newNode);
                eventPublisher.Publish(message);
            }
        }

        private void SendDirectoryRenamedEventIfPathChanged(string oldPath, string newPath)
        {
            // Ordinal comparison, so a case-only rename such as "a" to "A" is reported.
            if (!string.Equals(oldPath, newPath))
            {
                var message = new DirectoryRenamedEvent(oldPath, newPath);
                eventPublisher.Publish(message);
            }
        }

        private void InsertNodeCore(DbSyncedNode newNode)
        {
            repository.Insert(newNode);
            if (!newNode.IsDirectory)
            {
                var message = CreateAddedFileEvent(newNode);
                eventPublisher.Publish(message);
            }
        }

        private void UpdateNodeCore(DbSyncedNode newNode, bool updatePreviousParentWriteTimestamp = false)
        {
            if (newNode.IsDirectory)
            {
                // Paths read before and after the update; a difference between them is what
                // defines a rename.
                var oldPath = repository.GetRelativeLocalPath(newNode.CloudNodeKey);
                repository.Update(newNode, updatePreviousParentWriteTimestamp);
                var newPath = repository.GetRelativeLocalPath(newNode.CloudNodeKey);

                SendDirectoryRenamedEventIfPathChanged(oldPath, newPath);
            }
            else
            {
                repository.Update(newNode, updatePreviousParentWriteTimestamp);

                // Files publish on every update, with the path read after the write.
                var message = CreateUpdatedFileEvent(newNode);
                eventPublisher.Publish(message);
            }
        }
    }
}
