/*
 * Opens a file in its module through a protocol launch. Execute picks the module from the file
 * name's extension, takes one argument string from the subclass's GetArguments, logs the module
 * and awaits the launch. Subclasses only build the arguments and read the shared fileName to do
 * it.
 */
using MiraLor;
using MiraLor.CommandLine;
using MiraLor.Utils.UriProtocols;
using OfficeSuite.ApplicationLauncher.Logging;
using System;
using System.IO;
using System.Threading.Tasks;

namespace OfficeSuite.ApplicationLauncher.CommandLine.Commands
{
    public abstract class UwpCommandLineCommand : ICommandLineCommand
    {
        protected readonly string fileName;
        private readonly ILogger logger;

        public UwpCommandLineCommand(string fileName, ILogger logger)
        {
            this.fileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public async Task Execute()
        {
            // Path.GetExtension keeps the leading dot, so "notes.docx" gives ".docx" for the
            // lookup.
            InstanceRunner.Modules module = OfficeSuiteLauncherApplications.GetModuleByExtension(Path.GetExtension(fileName));
            string arguments = GetArguments();

            logger.Log(LogType.Info, $"Open '{module}'");
            await new ProtocolLauncher().Launch(module, new string[] { arguments });
        }

        /// <summary>
        /// Gets arguments for the process to be started.
        /// </summary>
        protected abstract string GetArguments();
    }
}
