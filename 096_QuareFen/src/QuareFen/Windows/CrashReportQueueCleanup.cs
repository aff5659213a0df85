/*
 * Deletes per-process crash report queue folders that have gone seven days without a write. The
 * background entry point first waits a 20-second grace period and then sweeps the queue directory.
 * Cancellation during the wait ends it quietly, and a failed sweep is logged as a warning instead
 * of thrown.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Windows;

public static class CrashReportQueueCleanup
{
	private static readonly TimeSpan MinAgeBeforeDelete = TimeSpan.FromDays(7);
	private static readonly TimeSpan StartupGracePeriod = TimeSpan.FromSeconds(20);

	public static async Task DeleteStaleQueuesInBackgroundAsync(
		string productDirectoryName,
		ILogger logger,
		CancellationToken cancellationToken)
	{
		ArgumentNullException.ThrowIfNull(productDirectoryName);
		ArgumentNullException.ThrowIfNull(logger);

		try
		{
			// Once the wait has finished the token is no longer checked, so a sweep that has
			// started always runs to the end.
			await Task.Delay(StartupGracePeriod, cancellationToken).ConfigureAwait(false);
		}
		catch (OperationCanceledException)
		{
			return;
		}

		try
		{
			var queueDirectory = CrashReportQueuePaths.GetQueueDirectory(productDirectoryName);
			var deleted = DeleteStaleQueues(queueDirectory, DateTime.UtcNow - MinAgeBeforeDelete);
			if (deleted > 0)
			{
				logger.LogInfo(
					$"[CrashReporting] Deleted {deleted} stale crash report queue folder(s) under '{queueDirectory}'.");
			}
		}
		catch (Exception ex)
		{
			logger.LogWarn(
				"[CrashReporting] Stale crash report queue sweep failed.",
				ex);
		}
	}

	internal static int DeleteStaleQueues(string queueDirectory, DateTime cutoffUtc)
	{
		if (!Directory.Exists(queueDirectory))
		{
			return 0;
		}

		var deleted = 0;
		foreach (var childDirectory in Directory.GetDirectories(queueDirectory))
		{
			try
			{
				// A folder last written at or before the cutoff is deleted. With a cutoff of now
				// minus 7 days, a folder written 8 days ago is removed and one written 6 days ago
				// stays.
				if (Directory.GetLastWriteTimeUtc(childDirectory) > cutoffUtc)
				{
					continue;
				}

				Directory.Delete(childDirectory, recursive: true);
				deleted++;
			}
			catch (Exception)
			{
				// Same-session queue or transient lock — retry on the next launch
			}
		}

		return deleted;
	}
}
