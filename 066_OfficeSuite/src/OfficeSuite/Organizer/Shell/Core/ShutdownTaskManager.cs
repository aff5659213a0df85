/*
 * Tracks background tasks that must finish before shutdown and combines them into one task. Each
 * added task sits in a lock-guarded set until it completes, faulted or not, so the set holds only
 * pending work. Finalizing runs once, on the dispatcher's thread, and ends registration.
 */
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.Interfaces;
using System;
using OfficeSuite.Framework;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Shell.Core
{
	internal class ShutdownTaskManager : IShutdownTaskContainer, IShutdownOperations
	{
		private readonly IDispatcher dispatcher;
		private readonly ILogger logger;
		private bool finalized;

		private readonly HashSet<Task> shutdownTasks = new HashSet<Task>();
		private readonly object syncRoot = new object();

		public ShutdownTaskManager(
			IDispatcher dispatcher,
			ILogger logger)
		{
			this.dispatcher = dispatcher;
			this.logger = logger;
		}

		public void AddShutdownTask(Task task)
		{
			// The finalized check throws inside the async method, so a late registration faults
			// the returned task rather than this call.
			ShutdownTaskAsync(task).Forget(logger);
		}

		private async Task ShutdownTaskAsync(Task task)
		{
			lock (syncRoot)
			{
				VerifyNotFinalized();
				shutdownTasks.Add(task);
			}

			try
			{
				await task;
			}
			finally
			{
				lock (syncRoot)
				{
					shutdownTasks.Remove(task);
				}
			}
		}

		private void VerifyNotFinalized()
		{
			if (finalized)
			{
				throw new InvalidOperationException("ShutdownTask already finalized.");
			}
		}

		public Task GetShutdownTaskAndFinalize()
		{
			dispatcher.VerifyAccess();

			lock (syncRoot)
			{
				VerifyNotFinalized();
				finalized = true;
				return Task.WhenAll(shutdownTasks);
			}
		}
	}
}
