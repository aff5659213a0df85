/*
 * Reads, enables and disables the app's automatic start through the Windows package startup task
 * named by one constant id. Each method looks the task up again with StartupTask.GetAsync and
 * keeps no state between calls.
 */
using System;
using System.Threading.Tasks;
using SynchronizerApp.SystemRegistry;
using Windows.ApplicationModel;

namespace SynchronizerApp.UWP;

public class PackageAutoStart : IAutoStart
{
    private const string DriveStartupTaskId = "TelreZoStartupTask";

    public async Task<bool> IsAppRegisteredToAutoStart()
    {
        var startupTask = await StartupTask.GetAsync(DriveStartupTaskId);

        // Only the Enabled state counts as registered, so every other state reports false.
        var result = startupTask.State == StartupTaskState.Enabled;
        return result;
    }

    public async Task RegisterAppToAutoStart()
    {
        var startupTask = await StartupTask.GetAsync(DriveStartupTaskId);
        
        await startupTask.RequestEnableAsync();
    }

    public async Task UnregisterAppFromAutoStart()
    {
        var startupTask = await StartupTask.GetAsync(DriveStartupTaskId);
        
        startupTask.Disable();
    }
}
