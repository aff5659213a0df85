using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using QuareFen.Core.Contracts.Interfaces;

namespace MiraLor.AutoUpdate.Launcher
{
    /// <summary>
    /// A desktop install is updated by the suite's updater program, installed beside the program's
    /// own executable: launching it starts the updater unless it already runs.
    /// </summary>
    public class WpfAutoUpdaterLauncher : IAutoUpdaterLauncher
    {
        private const string AutoUpdaterProcessName = "OfficeSuiteAutoUpdate";

        private readonly ILogger logger;

        public WpfAutoUpdaterLauncher(ILogger logger)
        {
            this.logger = logger;
        }

        public void Launch()
        {
            if (Process.GetProcessesByName(AutoUpdaterProcessName).Length > 0)
            {
                return;
            }

            string path = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), AutoUpdaterProcessName + ".exe");
            try
            {
                Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                logger.LogError($"Failed to start the updater at '{path}'.", ex);
            }
        }
    }
}
