/*
 * An IProcessLauncher that launches nothing and reports every process type as not running and
 * every launch as failed.
 */
using QuareFen.Windows.Diagnostics;

namespace QuareFen.Windows;

public class NullProcessLauncher : IProcessLauncher
{
	public Task<bool> LaunchAsync(ProcessType processType, CancellationToken cancellationToken = default)
	{
		return Task.FromResult(false);
	}

	public Task<bool> LaunchIfNotAlreadyRunningAsync(ProcessType processType, CancellationToken cancellationToken = default)
	{
		return Task.FromResult(false);
	}

	public bool IsProcessTypeRunning(ProcessType processType)
	{
		return false;
	}
}
