/*
 * Abstract base for transaction wrappers: subclasses supply Commit, Rollback and the underlying
 * DbTransaction and keep TransactionState current. Dispose runs its logic only once, and if the
 * state is still Open at that point it calls Rollback, so a wrapper disposed without a commit is
 * rolled back.
 */
using System;
using System.Data.Common;

namespace QuareFen.LocalStorage
{
    internal abstract class Transaction : IDisposable
    {
        private bool disposedValue;

        public abstract void Commit();

        public abstract void Rollback();

        internal abstract DbTransaction DbTransaction { get; }

        protected TransactionStateEnum TransactionState { get; set; }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // a transaction left open is rolled back when disposed
                if (disposing && TransactionState == TransactionStateEnum.Open)
                {
                    Rollback();
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected enum TransactionStateEnum
        {
            Open = 0,
            Committed = 1,
            Rollbacked = 2,
        }
    }
}
