using System.Diagnostics;
using System.Threading.Tasks;
using QuareFen.Modules;
using QuareFen.Windows;
using OfficeSuite.ApplicationLauncher.Logging;

namespace OfficeSuite.ApplicationLauncher.CommandLine.ModuleRunners
{
    /// <summary>
    /// Starts the module's program of the installed package: its executable in the package's
    /// install folder.
    /// </summary>
    public class UwpModuleRunner : IModuleRunner
    {
        private readonly ILogger logger;

        public UwpModuleRunner(ILogger logger)
        {
            this.logger = logger;
        }

        public Task Run(Modules module, string arguments)
        {
            string applicationFullPath = new OfficeSuiteApplicationPathResolver(MSPackage.Current.InstalledPath).ResolveByModuleType(module);

            logger.Log(LogType.Info, "{0}: {1}", OfficeSuiteUWPLauncherApplications.GetModuleName(module), applicationFullPath);
            Process.Start(applicationFullPath, arguments ?? string.Empty);

            return Task.CompletedTask;
        }
    }
}
