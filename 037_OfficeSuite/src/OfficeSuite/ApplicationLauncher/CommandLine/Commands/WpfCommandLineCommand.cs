/*
 * Starts a file's app as a separate process. Execute reads the install location through
 * QuarefenRegistries, joins it with the exe name chosen by the file's extension, and starts that
 * exe with the subclass's GetArguments string. Subclasses only build the arguments and read the
 * shared fileName to do it.
 */
using MiraLor;
using MiraLor.CommandLine;
using MiraLor.Utils;
using OfficeSuite.ApplicationLauncher.Logging;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace OfficeSuite.ApplicationLauncher.CommandLine.Commands
{
    public abstract class WpfCommandLineCommand : ICommandLineCommand
    {
        protected readonly string fileName;
        private readonly ILogger logger;

        public WpfCommandLineCommand(string fileName, ILogger logger)
        {
            this.fileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public Task Execute()
        {
            // When the location can't be read, only an error is logged: no process starts and no
            // exception reaches the caller.
            if (new QuarefenRegistries().TryReadOfficeSuiteInstallLocation(out string installationLocation))
            {
                string arguments = GetArguments();
                string exeName = OfficeSuiteLauncherApplications.GetExeFileName(Path.GetExtension(fileName));
                string filePath = Path.Combine(installationLocation, exeName);

                logger.Log(LogType.Info, $"Start {filePath}");
                Process.Start(filePath, arguments);
            }
            else
            {
                logger.Log(LogType.Error, "Failed to get OfficeSuite install location");
            }

            // All the work runs synchronously, so a completed task is returned, and Process.Start
            // is not waited on.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Gets arguments for the process to be started.
        /// </summary>
        protected abstract string GetArguments();
    }
}
