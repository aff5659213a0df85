/*
 * Keeps a registry of running asynchronous operations keyed by name, and gives each one a token
 * linked to both the caller's token and a shared cancellation source. TrackAsync starts an
 * operation, registers its task under the caller's member name, awaits it, and removes the entry
 * however it ends. WaitAllForCompletion cancels the shared source, waits on a snapshot of the
 * registered tasks, and then installs a new source so later operations can run. A lock on the
 * dictionary guards both the registry and each swap of the shared source.
 */
using QuareFen.Telemetry;
using QuareFen.Threading.Tasks;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using OfficeSuite.Organizer.Common.EventArguments;

namespace OfficeSuite.Organizer.Core.Accounts
{
    /// <summary>
    /// Tracks asyncrhonous operations of the application.
    /// </summary>
    public class AsyncOperationsTracker : IDisposable
    {
        private const string UnnamedCallerMemberName = "noname";

        #region fields
        bool disposedValue;
        private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
		private Dictionary<string, Task> runningOperations = new Dictionary<string, Task>();

		#endregion
		#region methods
		#region constructors

		#endregion
		#region properties

		#endregion
		#region methods

		/// <summary>
		/// Returns a copy made under the lock, so callers can enumerate it while operations are
		/// added and removed.
		/// </summary>
		public Dictionary<string, Task> GetRunningTasks()
		{
			lock (runningOperations)
			{
				return runningOperations.ToDictionary(entry => entry.Key,
									   entry => entry.Value);
			}
		}

		public async Task TrackAsync(Func<CancellationToken, Task> operation, CancellationToken cancellationToken,
            [CallerMemberName] string callerMemberName = null)
		{
            CheckDisposed();

            using var cancellationTokenSrc = CreateLinkedTokenSource(cancellationToken);

            // The operation is started before it is registered, so it begins running outside the
            // lock.
            var task = operation(cancellationTokenSrc.Token);

            var taskKey = callerMemberName ?? UnnamedCallerMemberName;
            lock (runningOperations)
            {
                // Clashing keys get a counter appended, and the counter builds on earlier appends.
                // Example: "Sync" is taken, so the key becomes "Sync0"; if "Sync0" is also taken,
                // the key becomes "Sync01".
                int i = 0;
				while (runningOperations.ContainsKey(taskKey))
				{
					taskKey += i++;
				}
                runningOperations.Add(taskKey, task);
            }
            // The entry is removed in finally, so faulted and cancelled operations also leave the
            // registry; the linked token source is disposed after the await.
            try
            {
                await task.ConfigureAwait(false);
            }
            finally
            {
                lock (runningOperations)
                {
                    runningOperations.Remove(taskKey);
                }
            }
		}
		/// <summary>
		/// Behaves like the untyped overload and also returns the operation's result; an exception
		/// propagates after the entry has been removed.
		/// </summary>
		public async Task<T> TrackAsync<T>(Func<CancellationToken, Task<T>> operation, CancellationToken cancellationToken,
            [CallerMemberName] string callerMemberName = null)
		{
            CheckDisposed();
            using var cancellationTokenSrc = CreateLinkedTokenSource(cancellationToken);

            var task = operation(cancellationTokenSrc.Token);
            var taskKey = callerMemberName ?? UnnamedCallerMemberName;
            lock (runningOperations)
            {
                int i = 0;
                while (runningOperations.ContainsKey(taskKey))
                {
                    taskKey += i++;
                }
                runningOperations.Add(taskKey, task);
            }

            T result;
            try
            {
                result = await task.ConfigureAwait(false);
            }
            finally
            {
                lock (runningOperations)
                {
                    runningOperations.Remove(taskKey);
                }
            }
            return result;
		}

		/// <summary>
		/// Runs under the lock, so it never links to a source that WaitAllForCompletion is
		/// disposing and replacing at the same moment.
		/// </summary>
		private CancellationTokenSource CreateLinkedTokenSource(CancellationToken cancellationToken)
		{
			lock (runningOperations)
			{
				return CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, cancellationTokenSource.Token);
			}
		}

		private void CheckDisposed()
		{
			if (disposedValue)
				throw new ObjectDisposedException(nameof(AsyncOperationsTracker));
		}

		/// <summary>
		/// The shared source is not replaced here, so operations tracked afterwards get a token
		/// that is already cancelled until WaitAllForCompletion installs a new source.
		/// </summary>
		public void CancelAll()
		{
			cancellationTokenSource.Cancel();
		}

		public async Task WaitAllForCompletion(CancellationToken cancellationToken)
		{
			cancellationTokenSource.Cancel();
			Task[] tasks = null;
			lock (runningOperations)
			{
				tasks = runningOperations.Values.ToArray();
			}
            try
            {
                using var cancellationTokenTaskSource = new CancellationTokenTaskSource(cancellationToken);
                // Returns once all snapshot tasks finish or the task tied to the caller's token
                // completes. Failures of tracked tasks are not rethrown, because awaiting WhenAny
                // only yields the task that finished first.
                await Task.WhenAny(Task.WhenAll(tasks), cancellationTokenTaskSource.Task).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {

            }
            finally
            {
                lock (runningOperations)
                {
                    cancellationTokenSource.Dispose();
                    cancellationTokenSource = new CancellationTokenSource();
                }
			}
		}

		/// <summary>
		/// After disposal, TrackAsync throws ObjectDisposedException.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					cancellationTokenSource.Dispose();
				}
				disposedValue = true;
			}
		}
		public void Dispose()
		{
			Dispose(disposing: true);
		}

		#endregion
		#endregion
	}
}
