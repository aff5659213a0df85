/*
 * Runs a timer task repeatedly until the token is cancelled: each pass executes the task when it
 * allows execution and its run interval has elapsed since its last run, then waits. Waits are cut
 * into slices no longer than the task's poll interval, so the schedule is recomputed between
 * slices. After a network failure or any other exception, the loop retries after one poll
 * interval; only the other exceptions are logged and sent to telemetry.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Core.Contracts;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;

namespace QuareFen.Windows.Timing;

public class TimerTaskService<TTimerTask> where TTimerTask: ITimerTask
{
	private readonly TTimerTask taskInstance;
	private readonly TimeProvider timeProvider;
	private readonly ILogger logger;
	private readonly ITelemetry telemetry;

	public TimerTaskService(TTimerTask taskInstance, TimeProvider timeProvider, ILogger logger, ITelemetry telemetry)
	{
		this.taskInstance = taskInstance;
		this.timeProvider = timeProvider;
		this.logger = logger;
		this.telemetry = telemetry;
	}

	public async Task RunAsync(CancellationToken cancellationToken)
	{
		string taskName = taskInstance.GetType().Name;
		logger.LogInfo($"TimerTaskService<{taskName}>: Starting...");

		// Loops until cancelled; cancellation by this token inside the task or a delay is
		// swallowed, so this check is the only exit.
		while (!cancellationToken.IsCancellationRequested)
		{
			bool isNetworkError = false;
			bool isException = false;

			// The task is due when the run interval minus the time since its last run is zero or
			// less; for example, a 60 min interval with the last run 61 min ago gives -1 min.
			if (taskInstance.CanExecute() && GetTimeToNextRun() <= TimeSpan.Zero)
			{
				logger.LogInfo($"TimerTaskService<{taskName}>: Executing task...");
				try
				{
					await taskInstance.ExecuteAsync(cancellationToken);
				}
				catch (HttpRequestException)
				{
					isNetworkError = true;
				}
				catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
				{
				}
				catch (Exception ex)
				{
					isException = true;
					logger.LogError(ex);
					telemetry.SendException(ex, false);
				}
			}

			if (cancellationToken.IsCancellationRequested)
			{
				break;
			}

			TimeSpan timeToNextRun = GetTimeToNextRun();
			if (timeToNextRun > TimeSpan.Zero)
			{
				logger.LogInfo($"TimerTaskService<{taskName}>: Next task run is scheduled in: {timeToNextRun}. Waiting...");
				while (timeToNextRun > TimeSpan.Zero && !cancellationToken.IsCancellationRequested)
				{
					// With 10 min to go and a 1 min poll interval, this makes ten 1 min waits,
					// recomputing after each, so a changed last-run time is noticed within one
					// slice.
					TimeSpan delay = timeToNextRun < taskInstance.PollInterval ? timeToNextRun : taskInstance.PollInterval;
					await DelayAsync(delay, cancellationToken);
					timeToNextRun = GetTimeToNextRun();
				}
			}
			else if (isNetworkError)
			{
				// Reached only when the task is still due after the failure; without this wait the
				// loop would retry at once.
				logger.LogInfo($"TimerTaskService<{taskName}>: Execution failed due to network error. Will retry in: {taskInstance.PollInterval}.");
				await DelayAsync(taskInstance.PollInterval, cancellationToken);
			}
			else if (isException)
			{
				logger.LogInfo($"TimerTaskService<{taskName}>: Execution failed. Will retry in: {taskInstance.PollInterval}.");
				await DelayAsync(taskInstance.PollInterval, cancellationToken);
			}
		}

		logger.LogInfo($"TimerTaskService<{taskName}>: Finished.");
	}

	private TimeSpan GetTimeToNextRun()
	{
		DateTime currentTimeUtc = timeProvider.GetUtcNow().UtcDateTime;
		TimeSpan timeSinceLastRun = currentTimeUtc - taskInstance.GetLastRunDateTime();
		TimeSpan timeToNextRun = taskInstance.GetRunInterval() - timeSinceLastRun;
		return timeToNextRun;
	}

	/// <summary>
	/// Swallows cancellation so that the caller leaves through the loop's token check instead of an
	/// exception.
	/// </summary>
	private async Task DelayAsync(TimeSpan delay, CancellationToken cancellationToken)
	{
		try
		{
			await Task.Delay(delay, cancellationToken);
		}
		catch (OperationCanceledException)
		{
		}
	}
}
