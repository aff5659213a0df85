/*
 * Pairs a transaction with the lock handle taken for it. Commit and rollback go straight to the
 * transaction, and Dispose ends the transaction before releasing the lock.
 */
using System;

namespace QuareFen.LocalStorage;

public sealed class DataAccessor : IDisposable {
  readonly LockHandle lockHandle;

  internal DataAccessor(AccessType accessType, Transaction transaction, LockHandle lockHandle) {
    AccessType = accessType;
    Transaction = transaction;
    this.lockHandle = lockHandle;
  }

  internal AccessType AccessType { get; }

  internal Transaction Transaction { get; }

  public void CommitChanges() {
    Transaction.Commit();
  }

  public void RollbackChanges() {
    Transaction.Rollback();
  }

  public void Dispose() {
    Transaction.Dispose();
    lockHandle.Dispose();
  }
}
