using System.Diagnostics;
using System.Threading.Tasks;
using QuareFen.Modules;
using OfficeSuite.ApplicationLauncher.Logging;

namespace OfficeSuite.ApplicationLauncher.CommandLine.ModuleRunners
{
    /// <summary>
    /// Starts the module's program from the folder that holds the launcher.
    /// </summary>
    public class WpfModuleRunner : IModuleRunner
    {
        private readonly ILogger logger;

        public WpfModuleRunner(ILogger logger)
        {
            this.logger = logger;
        }

        public Task Run(Modules module, string arguments)
        {
            string applicationFullPath = new OfficeSuiteApplicationPathResolver().ResolveByModuleType(module);

            logger.Log(LogType.Info, "Exe full path: {0}", applicationFullPath);
            Process.Start(applicationFullPath, arguments ?? string.Empty);

            return Task.CompletedTask;
        }
    }
}
