/*
 * Works on snapshots of local and cloud pending nodes. It merges both kinds into one Pending list,
 * checks local nodes for file-size-limit violations, including ones new in a later snapshot, and
 * compares old and new snapshots for changes.
 */
using Synchronizer.Storage.Data;

namespace SynchronizerApp.Services;

public interface IPendingCollector
{
    IList<Pending> Collect(IEnumerable<PendingLocalNode> localPendings, IEnumerable<PendingCloudNode> cloudPendings);

    bool AnyFileSizeLimitExceeded(IEnumerable<PendingLocalNode> localPendings);

    bool HasNewlyAddedWithFileSizeLimitExceeded(IEnumerable<PendingLocalNode> oldPendings, IEnumerable<PendingLocalNode> newPendings);

    bool HasChangedPendings(IEnumerable<PendingLocalNode> oldLocalPendings, IEnumerable<PendingLocalNode> newLocalPendings);

    bool HasChangedPendings(IEnumerable<PendingCloudNode> oldCloudPendings, IEnumerable<PendingCloudNode> newCloudPendings);
}
