using System;
using System.Data;

namespace OfficeSuite.Storage.Data
{
    /// <summary>
    /// This class represents a transaction object the specified <see cref="IDbContext"/>.
    /// </summary>
    public class DbContextTransaction : IDisposable
    {
        private bool disposed;
        private IDbTransaction transaction;
        private readonly Action onDisposeAction;
        private bool isContextControlled;

        internal DbContextTransaction(IDbTransaction transaction, bool isContextControlled, Action onDisposeAction)
        {
            this.transaction = transaction;
            this.isContextControlled = isContextControlled;
            this.onDisposeAction = onDisposeAction;
        }

        internal IDbTransaction UnderlyingTransaction => transaction;

        internal bool IsContextControlled => isContextControlled;

        internal bool IsDisposed => disposed;

        /// <summary>
        /// Commits the current transaction.
        /// </summary>
        public void Commit()
        {
            // Commit has no IsDisposed guard, unlike Rollback.
            transaction?.Commit();
        }

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Rolls back a transaction from a pending state.
        /// </summary>
        public void Rollback()
        {

            // Rolling back after dispose is a no-op rather than an error.
            if (!IsDisposed)
            {
                transaction?.Rollback();
            }
        }


        /// <summary>
        /// Deletes unmanaged resources for the current instance.
        /// When <paramref name="disposing"/> is <c>true</c> releases managed resources as well.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Managed resources should be disposed here
                    transaction?.Dispose();
                    // The callback must not be null, since it is invoked without a check.
                    onDisposeAction.Invoke();
                    disposed = true;
                }
            }
        }
    }
}
