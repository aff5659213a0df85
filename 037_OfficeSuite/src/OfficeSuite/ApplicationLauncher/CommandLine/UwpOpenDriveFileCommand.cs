/*
 * Protocol-launched drive-file command, built like the process-started one from five strings, each
 * required non-null, plus fileName from the base. GetArguments joins them through
 * ArgumentsBuilder.GetOpenCloudFileArguments, and the base Execute wraps that one string in an
 * array for the launcher.
 */
using MiraLor.CommandLine;
using OfficeSuite.ApplicationLauncher.CommandLine.Commands;
using OfficeSuite.ApplicationLauncher.Logging;
using System;

namespace OfficeSuite.ApplicationLauncher.CommandLine
{
    public class UwpOpenDriveFileCommand : UwpCommandLineCommand
    {
        private readonly string account;
        private readonly string fileKey;
        private readonly string filePath;
        private readonly string fileAccount;
        private readonly string xchangeCode;

        public UwpOpenDriveFileCommand(string account, string fileName, string fileKey, string filePath, string fileAccount, string xchangeCode, ILogger logger) : base(fileName, logger)
        {
            this.account = account ?? throw new ArgumentNullException(nameof(account));
            this.fileKey = fileKey ?? throw new ArgumentNullException(nameof(fileKey));
            this.filePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
            this.fileAccount = fileAccount ?? throw new ArgumentNullException(nameof(fileAccount));
            this.xchangeCode = xchangeCode ?? throw new ArgumentNullException(nameof(xchangeCode));
        }

        protected override string GetArguments()
        {
            // Order here is fileKey, account, fileName, not the constructor's; all are strings, so
            // only the order keeps each value in its slot.
            return ArgumentsBuilder.GetOpenCloudFileArguments(fileKey, account, fileName, filePath, fileAccount, xchangeCode);
        }
    }
}
