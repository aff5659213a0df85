/*
 * Launches a module to open a file reached through a shared link. The constructor rejects a null
 * protocol, account, key or name, while the logger is optional. Execute builds the arguments,
 * picks the module from the file name's extension, logs both when a logger exists, and returns the
 * runner's task.
 */
using QuareFen.Windows.CommandLine;
using OfficeSuite.ApplicationLauncher.Logging;
using System;
using System.IO;
using System.Threading.Tasks;
using LogType = OfficeSuite.ApplicationLauncher.Logging.LogType;

namespace OfficeSuite.ApplicationLauncher.CommandLine
{
    public class OpenSharedLinkCommand : ICommandLineCommand
    {
        private string _protocol;
        private string _fileAccount;
        private string _fileKey;
        private string _fileName;
        private ILogger _logger;

        public OpenSharedLinkCommand(string protocol, string fileAccount, string fileKey, string fileName, ILogger logger)
        {
            this._protocol = protocol ?? throw new ArgumentNullException(nameof(protocol));
            this._fileAccount = fileAccount ?? throw new ArgumentNullException(nameof(fileAccount));
            this._fileKey = fileKey ?? throw new ArgumentNullException(nameof(fileKey));
            this._fileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
            this._logger = logger;
        }

        public Task Execute(IModuleRunner moduleRunner)
        {
            string arguments = ArgumentsBuilder.GetOpenSharedLinkArguments(_fileAccount, _fileKey, _fileName);

            // For example, "budget.xlsx" gives ".xlsx", which selects the module.
            string fileExtension = Path.GetExtension(_fileName);
            var module = ApplcationsExtensions.OfficeSuiteApplications.GetModuleByExtension(fileExtension);

            if (_logger!=null)
            {
                _logger.Log(LogType.Info, "Module: {0}", module);
                // Unlike the drive file command, the arguments are logged exactly as they will be
                // passed.
                _logger.Log(LogType.Info, "Arguments: {0}", arguments);
            }

            return moduleRunner.Run(module, arguments);
        }
    }
}
