using System.Diagnostics;

namespace QuareFen.Windows;

public static class RunningProcess
{
	public static bool IsRunning(int processId, string processName)
	{
		using var process = Find(processId, processName);

		return process != null;
	}

	/// <summary>
	/// Returns the process only when both the id and the name match, which guards against an id
	/// reused by another program; the caller must dispose it.
	/// </summary>
	public static Process? Find(int processId, string processName)
	{
		ArgumentException.ThrowIfNullOrEmpty(processName);

		// Zero and negative ids are never looked up.
		if (processId <= 0)
		{
			return null;
		}

		Process? process = null;

		// An exited or inaccessible process is treated as not found.
		try
		{
			process = Process.GetProcessById(processId);

			if (process.ProcessName.Equals(processName, StringComparison.OrdinalIgnoreCase))
			{
				return process;
			}
		}
		catch (Exception)
		{
		}

		// If we've found the process, we can't return it.
		// If we can't find the process, we have to dispose that too.
		process?.Dispose();

		return null;
	}
}
