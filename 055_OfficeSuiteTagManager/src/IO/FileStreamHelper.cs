/*
 * Opens a FileStream on a path, creating the file if it is absent, and retries while the open
 * throws IOException, such as when another process holds the file. The read-write variant opens it
 * exclusively, and the read variants let other readers share it. Every variant draws its delays
 * from SleepDurations, so there are up to retryCount + 1 attempts, after which the last
 * IOException reaches the caller. The caller owns the returned stream and must dispose it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Polly;
using Polly.Contrib.WaitAndRetry;

namespace OfficeSuite.TagManager.IO;

public static class FileStreamHelper
{
	/// <summary>
	/// FileShare.None makes other opens of the file fail for as long as this stream stays open.
	/// </summary>
	public static Stream WaitForReadWriteStream(string filePath, int retryCount = 50)
	{
		return WaitForFile(filePath, FileAccess.ReadWrite, FileShare.None, retryCount);
	}

	public static Stream WaitForReadStream(string filePath, int retryCount = 50)
	{
		return WaitForFile(filePath, FileAccess.Read, FileShare.Read, retryCount);
	}

	public static async Task<Stream> WaitForReadStreamAsync(string filePath, int retryCount, CancellationToken cancellationToken)
	{
		return await Policy.Handle<IOException>()
			.WaitAndRetryAsync(SleepDurations(retryCount))
			.ExecuteAsync(_ => Task.FromResult<Stream>(new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read)), cancellationToken)
			.ConfigureAwait(false);
	}

	private static Stream WaitForFile(string filePath, FileAccess access, FileShare fileShare, int retryCount)
	{
		return Policy.Handle<IOException>()
			.WaitAndRetry(SleepDurations(retryCount))
			.Execute(() => new FileStream(filePath, FileMode.OpenOrCreate, access, fileShare));
	}

	private static IEnumerable<TimeSpan> SleepDurations(int retryCount)
	{
		TimeSpan medianFirstRetryDelay = TimeSpan.FromMilliseconds(50);
		TimeSpan maxDelay = TimeSpan.FromMilliseconds(300);
		// Yields retryCount jittered waits, starting near 50 ms and never longer than 300 ms.
		return Backoff.AwsDecorrelatedJitterBackoff(medianFirstRetryDelay, maxDelay, retryCount);
	}
}
