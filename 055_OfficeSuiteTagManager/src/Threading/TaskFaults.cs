/*
 * Logs a task's failure without the caller awaiting it. It attaches a continuation that runs only
 * when the task faults and passes the exception to Report.
 */
using System.Threading;
using System;
using System.Threading.Tasks;
using OfficeSuite.TagManager.GarnoVia;

namespace OfficeSuite.TagManager.Threading
{
	internal static class TaskFaults
	{
		private sealed record FaultedOperation(ITagManagerLogger Logger, string Operation);

		internal static void LogFaults(this Task task, ITagManagerLogger logger, string operation)
		{
			ArgumentNullException.ThrowIfNull(task);
			ArgumentNullException.ThrowIfNull(logger);

			// The continuation is static and gets its logger and operation through the state
			// record, so it captures nothing. It runs synchronously on the default scheduler and
			// is not returned, so callers cannot await it.
			task.ContinueWith(
				static (faulted, state) =>
				{
					FaultedOperation faultedOperation = (FaultedOperation)state!;
					AggregateException exception = faulted.Exception!.Flatten();
					// After Flatten, a lone inner exception is logged by itself; two or more are
					// logged as the AggregateException.
					Exception reported = exception.InnerExceptions.Count == 1
						? exception.InnerExceptions[0]
						: exception;

					Report(faultedOperation.Logger, faultedOperation.Operation, reported);
				},
				new FaultedOperation(logger, operation),
				CancellationToken.None,
				TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.ExecuteSynchronously,
				TaskScheduler.Default);
		}

		internal static void Report(ITagManagerLogger logger, string operation, Exception exception)
		{
			try
			{
				// The message reads, for example, "[TagManager] Sync failed." for the operation
				// "Sync".
				logger.LogError(
					string.Concat("[TagManager] ", operation, " failed."),
					exception);
			}
			catch (Exception)
			{
				// Observing a faulted task must never become an unhandled exception.
			}
		}
	}
}
