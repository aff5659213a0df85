/*
 * Launches the app's own companion processes and checks whether they run by querying the process
 * registry. A process type found in the registry counts as success with no new launch. The
 * management service is started by activating the package's service host protocol. Every other
 * type is started from the current package's app list entry whose id matches that type.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Diagnostics;
using QuareFen.Windows.Appx;
using QuareFen.Windows.Diagnostics;
using Windows.ApplicationModel.Core;
using Windows.System;

namespace QuareFen.Windows;

public class ProcessLauncher(ILogger logger, IProcessRegistry processRegistry)
	: IProcessLauncher
{
	public async Task<bool> LaunchIfNotAlreadyRunningAsync(ProcessType processType,
		CancellationToken cancellationToken = default)
	{
		if (await IsProcessTypeRunningAsync(processType).ConfigureAwait(false))
		{
			return true;
		}

		return await LaunchAsync(processType, cancellationToken);
	}

	public bool IsProcessTypeRunning(ProcessType processType)
	{
		if (processRegistry.GetProcesses().Any(p => p.Type == (int)processType))
		{
			return true;
		}

		return false;
	}

	private Task<bool> IsProcessTypeRunningAsync(ProcessType processType)
	{
		return Task.Run(() => IsProcessTypeRunning(processType));
	}

	public async Task<bool> LaunchAsync(ProcessType processType, CancellationToken cancellationToken = default)
	{
		bool isLaunched = false;

		if (processType == ProcessType.ManagementService)
		{
			try
			{
				if (AppxManifest.CurrentPackage.TryGetServiceHostProtocolName(out var protocolName))
				{
					// A protocol name such as "svc" becomes the URI "svc:". The launcher's own
					// result is returned, and an exception yields false.
					isLaunched = await Launcher.LaunchUriAsync(new Uri(protocolName + ":"));
				}
				else
				{
					logger.LogWarn("Module does not contain a ServiceHost!");
				}
			}
			catch (Exception e)
			{
				logger.LogError(e);
			}

			return isLaunched;
		}

		var appId = PackageAppIdProvider.GetAppId(processType);

		// Matches by case-insensitive suffix, since an entry's AppUserModelId ends with the app id
		// of its process type.
		var entry = (await MSPackage.Current.GetAppListEntriesAsync()).FirstOrDefault(
			al => al.AppUserModelId.EndsWith(appId, StringComparison.OrdinalIgnoreCase));

		isLaunched = await entry.LaunchAsync();

		return isLaunched;
	}
}
