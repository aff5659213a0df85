/*
 * Wraps a database transaction that is tied to a shared write lock and to caller-supplied
 * callbacks. Commit and Rollback pass through to the database transaction and then run their
 * callbacks. Dispose disposes the database transaction, runs onDispose and releases the lock.
 * After a successful commit it then runs a final callback outside the lock.
 */
using System;
using System.Data.Common;
using System.Threading;

namespace OfficeSuite.Organizer.Data
{
    public sealed class RootTransaction : Transaction
    {
        private readonly object writeLock;
        private bool committed;

        internal readonly DbTransaction dbTransaction;
        private readonly Action onDispose;
        private readonly Action onCommit;
        private readonly Action onRollback;
        private readonly Action onCommitAfterWriteLockReleased;

        internal RootTransaction(
            object writeLock,
            DbTransaction transaction,
            Action onDispose,
            Action onCommit,
            Action onRollback,
            Action onCommitAfterWriteLockReleased)
        {
            // The creating thread's id is captured here, so OwnerThreadId names the constructing
            // thread, not later callers.
            OwnerThreadId = Thread.CurrentThread.ManagedThreadId;

            this.writeLock = writeLock;
            this.dbTransaction = transaction;
            this.onDispose = onDispose;
            this.onCommit = onCommit;
            this.onRollback = onRollback;
            this.onCommitAfterWriteLockReleased = onCommitAfterWriteLockReleased;
        }

        protected internal override RootTransaction Root => this;

        public int OwnerThreadId { get; }

        private bool CheckAccess() => true;

        public override void Commit()
        {
            dbTransaction.Commit();

            // This is set only after the database commit returns, so a commit that throws leaves
            // it false and skips the post-lock callback.
            committed = true;

            onCommit?.Invoke();
        }

        public override void Rollback()
        {
            dbTransaction.Rollback();

            onRollback?.Invoke();
        }

        public override void Dispose()
        {
            // The finally block releases the lock even if disposal or onDispose throws; in that
            // case the exception propagates and the post-commit callback below is skipped.
            try
            {
                dbTransaction.Dispose();
                onDispose?.Invoke();
            }
            finally
            {
                Monitor.Exit(writeLock);
            }

            if (committed)
            {
                // This runs with no null check, so the callback must be non-null whenever Commit
                // succeeded.
                onCommitAfterWriteLockReleased();
            }
        }
    }
}
