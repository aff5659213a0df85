/*
 * Defines value equality for PendingCloudNode so that nodes matching on name, cloud key, reason,
 * inaccessible local path and size count as one, for use in sets, dictionaries or LINQ operations
 * that accept an IEqualityComparer.
 */
using Synchronizer.Storage.Data;
using System.Collections.Generic;

namespace SynchronizerApp.Comparers
{
    public class PendingCloudComparer : IEqualityComparer<PendingCloudNode>
    {
        public bool Equals(PendingCloudNode x, PendingCloudNode y)
        {
            return (x.Name == y.Name
                && x.CloudNodeKey == y.CloudNodeKey
                && x.Reason == y.Reason
                && x.NotAccessibleLocalRelativePath == y.NotAccessibleLocalRelativePath
                && x.Size == y.Size);
        }

        /// <summary>
        /// Mixes exactly the five fields Equals compares, so equal nodes always hash alike; a null
        /// string field contributes 0.
        /// </summary>
        public int GetHashCode(PendingCloudNode obj)
        {
            int hashCode = -662592956;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.Name);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.CloudNodeKey);
            hashCode = hashCode * -1521134295 + obj.Reason.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(obj.NotAccessibleLocalRelativePath);
            hashCode = hashCode * -1521134295 + obj.Size.GetHashCode();
            return hashCode;
        }
    }
}
