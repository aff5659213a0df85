/*
 * Wraps a database transaction and counts nested scopes. While any nested scope is open, Commit
 * does nothing, and Rollback only records that an inner scope failed. When the outermost scope
 * finishes, Commit commits, or rolls back if an inner scope failed. Dispose then rolls back
 * anything unfinished, disposes the DbTransaction and exits the write lock it was given, raising
 * Notification before and after each step.
 */
using System;
using System.Data.Common;
using System.Threading;

namespace OfficeSuite.Organizer.Data;

public class Transaction : IDisposable
{
	private bool committed;

	private bool rollbacked;

	/// <summary>
	/// Number of nested scopes still open; each OpenNestedTransaction adds one and each nested
	/// Dispose takes one away.
	/// </summary>
	private int numberOfNestedTransaction;

	private readonly object writeLock;

	/// <summary>
	/// Monitor.Exit must run on the thread that holds the lock, and this records the thread that
	/// created the transaction.
	/// </summary>
	public readonly int OwnerThreadId;

	/// <summary>
	/// Set when Rollback is called inside a nested scope, so that the outer Commit turns into a
	/// Rollback.
	/// </summary>
	private bool innerTransactionHasRolledBack;

	internal readonly DbTransaction DbTransaction;

	public event EventHandler<TransactionNotificationEventArgs> Notification;

	internal Transaction(DbTransaction dbTransaction, object writeLock)
	{
		OwnerThreadId = Thread.CurrentThread.ManagedThreadId;
		DbTransaction = dbTransaction;
		this.writeLock = writeLock;
	}

	private bool CheckAccess()
	{
		return true;
	}

	internal void OpenNestedTransaction()
	{
		numberOfNestedTransaction++;
	}

	/// <summary>
	/// Throws if the transaction already ended. With one nested scope open, Commit returns at once;
	/// after that scope's Dispose brings the count to zero, the outer Commit does the real work.
	/// </summary>
	public void Commit()
	{
		if (committed || rollbacked)
		{
			throw new InvalidOperationException();
		}
		if (numberOfNestedTransaction != 0)
		{
			return;
		}
		// This path raises only the Rollback notification, never a Commit notification.
		if (innerTransactionHasRolledBack)
		{
			Rollback();
			return;
		}
		DbTransaction.Commit();
		committed = true;
		Notification?.Invoke(this, new TransactionNotificationEventArgs
		{
			TransactionNotificationEventType = TransactionNotificationEventType.Commit,
			Commited = committed,
			IsNested = false
		});
	}

	/// <summary>
	/// Throws if the transaction already ended; inside a nested scope it only sets the flag.
	/// </summary>
	public void Rollback()
	{
		if (committed || rollbacked)
		{
			throw new InvalidOperationException();
		}
		if (numberOfNestedTransaction == 0)
		{
			DbTransaction.Rollback();
			rollbacked = true;
			Notification?.Invoke(this, new TransactionNotificationEventArgs
			{
				TransactionNotificationEventType = TransactionNotificationEventType.Rollback,
				Commited = committed,
				IsNested = false
			});
		}
		else
		{
			innerTransactionHasRolledBack = true;
		}
	}

	/// <summary>
	/// A nested Dispose returns early, but the finally block still runs and takes one off the
	/// count. The outermost Dispose rolls back if nothing ended the transaction, disposes the
	/// DbTransaction and then releases the write lock; the lock is released even if those steps
	/// throw.
	/// </summary>
	public void Dispose()
	{
		try
		{
			if (numberOfNestedTransaction != 0)
			{
				return;
			}
			if (!committed && !rollbacked)
			{
				Rollback();
			}
			DbTransaction.Dispose();
			Notification?.Invoke(this, new TransactionNotificationEventArgs
			{
				TransactionNotificationEventType = TransactionNotificationEventType.Disposing,
				Commited = committed,
				IsNested = false
			});
		}
		finally
		{
			if (numberOfNestedTransaction != 0)
			{
				numberOfNestedTransaction--;
			}
			else if (writeLock != null)
			{
				Notification?.Invoke(this, new TransactionNotificationEventArgs
				{
					TransactionNotificationEventType = TransactionNotificationEventType.BeforeReleaseWriteLock,
					Commited = committed,
					IsNested = false
				});
				Monitor.Exit(writeLock);
				Notification?.Invoke(this, new TransactionNotificationEventArgs
				{
					TransactionNotificationEventType = TransactionNotificationEventType.AfterReleaseWriteLock,
					Commited = committed,
					IsNested = false
				});
			}
		}
	}
}
