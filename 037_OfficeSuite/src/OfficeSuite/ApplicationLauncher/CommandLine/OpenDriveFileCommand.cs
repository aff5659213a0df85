/*
 * Launches a module to open a cloud drive file. The constructor rejects a null for every value
 * except the logger. Execute builds the launch arguments from the stored values and picks the
 * module from the file name's extension. It then optionally logs both and hands them to the module
 * runner, returning the runner's task.
 */
using QuareFen.Windows.CommandLine;
using OfficeSuite.ApplicationLauncher.Logging;
using System;
using System.IO;
using System.Threading.Tasks;
using LogType = OfficeSuite.ApplicationLauncher.Logging.LogType;

namespace OfficeSuite.ApplicationLauncher.CommandLine
{
    public class OpenDriveFileCommand : ICommandLineCommand
    {
        private string _protocol;
        private string _account;
        private string _fileName;
        private string _fileKey;
        private string _filePath;
        private string _fileAccount;
        private string _xchangeCode;
        private ILogger _logger;

        public OpenDriveFileCommand(string protocol, string account, string fileName, string fileKey, string filePath, string fileAccount, string xchangeCode, ILogger logger)
        {
            this._protocol = protocol ?? throw new ArgumentNullException(nameof(protocol));
            this._account = account ?? throw new ArgumentNullException(nameof(account));
            this._fileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
            this._fileKey = fileKey ?? throw new ArgumentNullException(nameof(fileKey));
            this._filePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
            this._fileAccount = fileAccount ?? throw new ArgumentNullException(nameof(fileAccount));
            this._xchangeCode = xchangeCode ?? throw new ArgumentNullException(nameof(xchangeCode));
            // The logger may be null, and then Execute skips logging.
            this._logger = logger;
        }

        public Task Execute(IModuleRunner moduleRunner)
        {
            string arguments = ArgumentsBuilder.GetOpenCloudFileArguments(
                    _fileKey, _account, _fileName, _filePath, _fileAccount, _xchangeCode);

            // Path.GetExtension keeps the leading dot, so "report.docx" gives ".docx". A name
            // without an extension gives an empty string.
            string fileExtension = Path.GetExtension(_fileName);
            var module = ApplcationsExtensions.OfficeSuiteApplications.GetModuleByExtension(fileExtension);

            if (_logger != null)
            {
                // The exchange code is masked only in the log text. The empty check is required
                // because string.Replace throws ArgumentException when the text to replace is
                // empty.
                string loggedArguments = string.IsNullOrEmpty(_xchangeCode) || arguments == null
                    ? arguments
                    : arguments.Replace(_xchangeCode, "***");
                _logger.Log(LogType.Info, "Module: {0}", module);
                _logger.Log(LogType.Info, "Arguments: {0}", loggedArguments);
            }

            // The runner receives the unmasked arguments.
            return moduleRunner.Run(module, arguments);
        }
    }
}
