/*
 * Represents an inner transaction scope that hands back its root: Commit and Rollback do nothing,
 * and Dispose only releases one hold on the shared write lock.
 */
using System.Threading;

namespace OfficeSuite.Organizer.Data
{
    public sealed class NestedTransaction : Transaction
    {
        private readonly RootTransaction rootTransaction;
        private readonly object writeLock;

        public NestedTransaction(object writeLock, RootTransaction rootTransaction)
        {
            this.rootTransaction = rootTransaction;
            this.writeLock = writeLock;
        }

        protected internal override RootTransaction Root => rootTransaction;

        public override void Commit()
        {
        }

        public override void Rollback()
        {
        }

        public override void Dispose()
        {
            // Monitor.Exit throws if the calling thread does not hold writeLock, so dispose once
            // per acquisition, on the acquiring thread.
            Monitor.Exit(writeLock);
        }
    }
}
