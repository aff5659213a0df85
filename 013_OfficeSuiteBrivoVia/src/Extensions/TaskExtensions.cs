/*
 * Races a task against a delay so callers can stop waiting after a set time, with overloads for
 * tasks with and without a result. Whichever finishes first decides the outcome, and the other
 * task is handed to Forget so its exception is observed and dropped. A timed-out task is never
 * cancelled and keeps running.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.BrivoVia.Extensions
{
	internal static class TaskExtensions
	{
		public static async Task<TResult> TimeoutAfter<TResult>(this Task<TResult> task, int millisecondsTimeout)
		{
			using var timeoutCancellationTokenSource = new CancellationTokenSource();

			// -1 waits without limit, and any other negative value makes Task.Delay throw.
			var timeoutTask = Task.Delay(millisecondsTimeout, timeoutCancellationTokenSource.Token);
			// If the task wins, the pending delay is cancelled to release its timer; awaiting the
			// task again then returns its result or rethrows its fault.
			if (await Task.WhenAny(task, timeoutTask) == task)
			{
				timeoutCancellationTokenSource.Cancel();
				timeoutTask.Forget();
				return await task;
			}

			// On timeout the task is left running, any later failure from it is swallowed, and a
			// TimeoutException is thrown.
			task.Forget();
			throw new TimeoutException("The operation has timed out.");
		}

		public static async Task TimeoutAfter(this Task task, int millisecondsTimeout)
		{
			using var timeoutCancellationTokenSource = new CancellationTokenSource();

			var timeoutTask = Task.Delay(millisecondsTimeout, timeoutCancellationTokenSource.Token);
			if (await Task.WhenAny(task, timeoutTask) == task)
			{
				timeoutCancellationTokenSource.Cancel();
				timeoutTask.Forget();
				await task;
			}
			else
			{
				task.Forget();
				throw new TimeoutException("The operation has timed out.");
			}
		}

		/// <summary>
		/// async void is used so that Forget can be called without awaiting, while the empty catch
		/// keeps a faulted task from raising an unobserved exception.
		/// </summary>
		public static async void Forget(this Task task)
		{
			try
			{
				await task.ConfigureAwait(false);
			}
			catch
			{
				// ignored
			}
		}
	}
}
