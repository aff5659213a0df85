/*
 * Gives PendingLocalNode value equality over six fields (name, relative path, index node, reason,
 * access flag and synced cloud key), letting collections and LINQ set operations treat nodes that
 * match on all of them as duplicates.
 */
using Synchronizer.Storage.Data;
using System.Collections.Generic;

namespace SynchronizerApp.Comparers
{
    public class PendingLocalComparer : IEqualityComparer<PendingLocalNode>
    {
        public bool Equals(PendingLocalNode x, PendingLocalNode y)
        {
            return (x.Name == y.Name
                && x.LocalRelativePath == y.LocalRelativePath
                && x.LocalIndexNode == y.LocalIndexNode
                && x.Reason == y.Reason
                && x.AccessRequired == y.AccessRequired
                && x.SyncedCloudKey == y.SyncedCloudKey);
        }

        /// <summary>
        /// Combines exactly the fields Equals compares, in the same order, so nodes that Equals
        /// accepts always hash alike; the products overflow and wrap silently under C#'s default
        /// unchecked arithmetic.
        /// </summary>
        public int GetHashCode(PendingLocalNode obj)
        {
            int hashCode = 13417867;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.Name);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.LocalRelativePath);
            hashCode = hashCode * -1521134295 + obj.LocalIndexNode.GetHashCode();
            hashCode = hashCode * -1521134295 + obj.Reason.GetHashCode();
            hashCode = hashCode * -1521134295 + obj.AccessRequired.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.SyncedCloudKey);
            return hashCode;
        }
    }
}
