/*
 * Declares the store of SyncedNode records, reached by string key, by numeric index node, by
 * parent key plus a case-insensitive local name or a cloud name, by relative local path or by
 * checksum. Besides single and batch updates, it covers recursive deletion by key, file deletion
 * by index node, and per-node write-operation timestamps that an update may also apply to parents.
 */
using System.Collections.Generic;
using Synchronizer.Common;

namespace Synchronizer.Storage.Contracts
{
    public interface ISyncedNodeRepository
    {
        IReadOnlyCollection<SyncedNode> GetNodesByParentKey(string parentKey);

        SyncedNode GetNode(ulong indexNode);

        SyncedNode GetNode(string key);

        SyncedNode GetNodeByRelativeLocalPath(string relativePath);

        void InsertNode(SyncedNode node);

        void InsertOrReplaceNode(SyncedNode node);

        void UpdateNode(SyncedNode node, bool updatePreviousParentWriteTimestamp = false);

        bool DeleteNodeRecursive(string key);

        bool DeleteFileNode(ulong indexNode);

        string GetRelativeLocalPath(string nodeKey);

        void DeleteAll();

        SyncedNode GetNodeByParentKeyAndLocalNameCaseInsensitive(string parentKey, string name);

        SyncedNode GetNodeByParentKeyAndCloudName(string parentKey, string name);

        SyncedNode GetNodeByChecksum(string checksum);

        /// <summary>
        /// The bool reports whether a value was found; the timestamp itself may still be null.
        /// </summary>
        bool TryGetWriteOperationTimestamp(string nodeKey, out long? writeOperationTimestamp);

        void UpdateWriteOperationTimestamp(string nodeKey, long? value, bool updateParents);

        bool ContainsNode(string cloudKey);

        void UpdateNodes(IEnumerable<SyncedNode> nodesToUpdate, bool updatePreviousParentWriteTimestamp = false);
        void UpdateDataForMovedRootFolder(string newPath, ulong newIndexNode,uint newVolume, Dictionary<string, ulong> relativePathIndexDictionary);
    }
}
