/*
 * Wraps a Nito AsyncEx AsyncContextThread so work is queued onto its single context thread through
 * overloads that mirror TaskFactory.StartNew. Every overload passes its factory call to
 * StartNewSafe, which checks under syncRoot that the wrapped thread is not disposed before
 * queuing. Dispose, Join and JoinAsync take the same lock, so queuing work and disposing never
 * interleave. An item is either queued before disposal, or the caller gets ObjectDisposedException
 * rather than whatever the disposed factory would do.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Nito.AsyncEx;

namespace OfficeSuite.Organizer.Core.Threading
{
	public class SafeAsyncContextThread : IDisposable
	{
		/// <summary>
		/// The one context thread that all queued work runs on; this class owns it and releases it
		/// in Dispose.
		/// </summary>
		private readonly AsyncContextThread contextThread = new AsyncContextThread();

		/// <summary>
		/// Shared lock that orders the disposed check and the queuing of work against Dispose and
		/// the join methods.
		/// </summary>
		private object syncRoot = new object();

		/// <summary>
		/// Holds the lock only while func creates and returns its Task, not while that task runs,
		/// so long work items do not block other callers. A second caller's StartNew waits only for
		/// the first call to be queued.
		/// </summary>
		private Task StartNewSafe(Func<Task> func)
		{
			lock (syncRoot)
			{
				if (!contextThread.IsDisposed)
				{
					return func();
				}
			}

			// Reached only when the disposed check fails, after the lock has been released.
			throw new ObjectDisposedException($"{nameof(SafeAsyncContextThread)} is disposed");
		}

		private Task<TResult> StartNewSafe<TResult>(Func<Task<TResult>> func)
		{
			lock (syncRoot)
			{
				if (!contextThread.IsDisposed)
				{
					return func();
				}
			}

			throw new ObjectDisposedException($"{nameof(SafeAsyncContextThread)} is disposed");
		}

		public Task StartNew(Action action)
		{
			// The factory call sits inside a lambda so it runs under StartNewSafe's lock and only
			// after the disposed check. Calling it directly would queue work without that guard.
			return StartNewSafe(() => contextThread.Factory.StartNew(action));
		}

		public Task<TResult> StartNew<TResult>(Func<TResult> function)
		{
			return StartNewSafe(() => contextThread.Factory.StartNew(function));
		}

		public new Task StartNew(Action action, CancellationToken cancellationToken)
		{
			return StartNewSafe(() => contextThread.Factory.StartNew(action, cancellationToken));
		}

		public new Task StartNew(Action<object> action, object state, CancellationToken cancellationToken)
		{
			return StartNewSafe(() => contextThread.Factory.StartNew(action, state, cancellationToken));
		}

		public new Task StartNew(Action<object> action, object state, TaskCreationOptions creationOptions)
		{
			return StartNewSafe(() => contextThread.Factory.StartNew(action, state, creationOptions));
		}

		public new Task StartNew(Action<object> action, object state, CancellationToken cancellationToken,
		                         TaskCreationOptions creationOptions, TaskScheduler scheduler)
		{
			return StartNewSafe(() => contextThread.Factory.StartNew(action, state, cancellationToken, creationOptions, scheduler));
		}

		public Task<TResult> StartNew<TResult>(Func<TResult> function, CancellationToken cancellationToken)
		{
			return StartNewSafe(() => contextThread.Factory.StartNew(function, cancellationToken));
		}

		public new Task StartNew(Action action, CancellationToken cancellationToken, TaskCreationOptions creationOptions, TaskScheduler scheduler)
		{
			return StartNewSafe(() => contextThread.Factory.StartNew(action, cancellationToken, creationOptions, scheduler));
		}

		public Task<TResult> StartNew<TResult>(Func<TResult> function, CancellationToken cancellationToken, TaskCreationOptions creationOptions,
		                                       TaskScheduler scheduler)
		{
			return StartNewSafe(() => contextThread.Factory.StartNew(function, cancellationToken, creationOptions, scheduler));
		}

		public Task<TResult> StartNew<TResult>(Func<object, TResult> function, object state)
		{
			return StartNewSafe(() => contextThread.Factory.StartNew(function, state));
		}

		public Task<TResult> StartNew<TResult>(Func<object, TResult> function, object state, CancellationToken cancellationToken)
		{
			return StartNewSafe(() => contextThread.Factory.StartNew(function, state, cancellationToken));
		}

		public Task<TResult> StartNew<TResult>(Func<object, TResult> function, object state, TaskCreationOptions creationOptions)
		{
			return StartNewSafe(() => contextThread.Factory.StartNew(function, state, creationOptions));
		}

		public Task<TResult> StartNew<TResult>(Func<object, TResult> function, object state, CancellationToken cancellationToken,
		                                       TaskCreationOptions creationOptions, TaskScheduler scheduler)
		{
			return StartNewSafe(() => contextThread.Factory.StartNew(function, state, cancellationToken, creationOptions, scheduler));
		}

		public new Task StartNew(Action action, TaskCreationOptions creationOptions)
		{
			return StartNewSafe(() => contextThread.Factory.StartNew(action, creationOptions));
		}

		public Task<TResult> StartNew<TResult>(Func<TResult> function, TaskCreationOptions creationOptions)
		{
			return StartNewSafe(() => contextThread.Factory.StartNew(function, creationOptions));
		}

		public new Task StartNew(Action<object> action, object state)
		{
			return StartNewSafe(() => contextThread.Factory.StartNew(action, state));
		}

		public Task JoinAsync()
		{
			// The lock is held only while JoinAsync hands back its task. It is released before
			// that task completes, so awaiting the returned task does not block StartNew or
			// Dispose.
			Monitor.Enter(syncRoot);

			try
			{
				return contextThread.JoinAsync();
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		public void Join()
		{
			// Unlike JoinAsync, this keeps the lock for the whole blocking join. While it waits,
			// any StartNew or Dispose call on another thread also waits.
			lock (syncRoot)
			{
				contextThread.Join();
			}
		}

		public void Dispose()
		{
			// Taken under the lock so a StartNewSafe call that has already passed its disposed
			// check finishes queuing before disposal starts.
			lock (syncRoot)
			{
				contextThread.Dispose();
			}
		}
	}
}
