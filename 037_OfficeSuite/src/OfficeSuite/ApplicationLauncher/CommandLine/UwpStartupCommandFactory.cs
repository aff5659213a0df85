/*
 * Supplies protocol-launched commands to StartupCommandFactory: each override builds the matching
 * Uwp command and hands it the shared logger.
 */
using OfficeSuite.ApplicationLauncher.CommandLine.Commands;
using OfficeSuite.ApplicationLauncher.Logging;

namespace OfficeSuite.ApplicationLauncher.CommandLine
{
    public class UwpStartupCommandFactory : StartupCommandFactory
    {
        private readonly ILogger logger;

        /// <summary>
        /// The logger isn't checked here; a null one throws ArgumentNullException later, from the
        /// base command constructor, when a command is created.
        /// </summary>
        public UwpStartupCommandFactory(ILogger logger)
        {
            this.logger = logger;
        }

        protected override ICommandLineCommand CreateOpenDriveFileCommand(string protocol, string account, string fileName, string fileKey, string filePath, string fileAccount, string xchangeCode)
        {
            return new UwpOpenDriveFileCommand(account, fileName, fileKey, filePath, fileAccount, xchangeCode, logger);
        }

        protected override ICommandLineCommand CreateOpenSharedLinkCommand(string protocol, string fileAccount, string fileKey, string fileName)
        {
            return new UwpOpenSharedLinkCommand(fileAccount, fileKey, fileName, logger);
        }
    }
}
