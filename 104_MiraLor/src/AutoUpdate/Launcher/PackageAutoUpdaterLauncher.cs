using QuareFen.Windows;
using QuareFen.Windows.Diagnostics;

namespace MiraLor.AutoUpdate.Launcher
{
    /// <summary>
    /// A packaged install is updated by its management service (the service host that runs the
    /// package updater), so launching the updater starts that service unless it already runs.
    /// </summary>
    public class PackageAutoUpdaterLauncher : IAutoUpdaterLauncher
    {
        private readonly IProcessLauncher processLauncher;

        public PackageAutoUpdaterLauncher(IProcessLauncher processLauncher)
        {
            this.processLauncher = processLauncher;
        }

        public void Launch()
        {
            _ = processLauncher.LaunchIfNotAlreadyRunningAsync(ProcessType.ManagementService);
        }
    }
}
