/*
 * Event data that reports whether any pending items were resolved.
 */
using System;

namespace Synchronizer.Core.Pending
{
    public class PendingEventArgs : EventArgs
    {
        public PendingEventArgs(bool hasResolvedPendings)
        {
            this.HasResolvedPendings = hasResolvedPendings;
        }

        public bool HasResolvedPendings { get; }
    }
}
