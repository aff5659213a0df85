/*
 * Handles auto-start through the app's packaged Windows StartupTask. Each method looks the task up
 * again by its fixed id and then reads, requests or disables it.
 */
namespace SynchronizerApp.UWP
{
    using System;
    using System.Threading.Tasks;
    using SynchronizerApp.SystemRegistry;
    using global::Windows.ApplicationModel;

    public class UwpAutoStart : IAutoStart
    {
        private const string DriveStartupTaskId = "TelreZoStartupTask";

        public async Task<bool> IsAppRegisteredToAutoStart()
        {
            StartupTask startupTask = await StartupTask.GetAsync(DriveStartupTaskId);

            // Any state other than Enabled reports false, including EnabledByPolicy.
            return startupTask.State == StartupTaskState.Enabled;
        }

        public async Task RegisterAppToAutoStart()
        {
            StartupTask startupTask = await StartupTask.GetAsync(DriveStartupTaskId);
            // The resulting state is discarded, so callers learn the outcome only by calling
            // IsAppRegisteredToAutoStart again.
            await startupTask.RequestEnableAsync();
        }

        public async Task UnregisterAppFromAutoStart()
        {
            StartupTask startupTask = await StartupTask.GetAsync(DriveStartupTaskId);
            startupTask.Disable();
        }
    }
}
