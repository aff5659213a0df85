/*
 * Read-only record of one pending local node: its key, cloud name, optional index node, pending
 * reason and access state. All five values are assigned once in the constructor and cannot change
 * afterwards.
 */
using Synchronizer.Storage.Data;
using Synchronizer.Storage.Enumerations;

namespace Synchronizer.Core.Data;

public class LocalPendingNodeData
{
    public LocalPendingNodeData(string key, ulong? indexNode, string cloudName, PendingLocalReason reason, PendingLocalAccess access)
    {
        Access = access;
        CloudName = cloudName;
        Key = key;
        IndexNode = indexNode;
        Reason = reason;
    }

    public string Key { get; }
    public string CloudName { get; }
    public ulong? IndexNode { get; }
    public PendingLocalAccess Access { get; }
    public PendingLocalReason Reason { get; }
}
