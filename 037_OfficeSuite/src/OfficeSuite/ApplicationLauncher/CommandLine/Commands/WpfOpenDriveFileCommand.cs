/*
 * Process-started drive-file command: it holds the account, key, path, file account and
 * xchangeCode, each required non-null, and GetArguments forwards them with fileName to
 * ArgumentsBuilder.GetOpenCloudFileArguments for the base class to pass to the exe.
 */
using MiraLor.CommandLine;
using OfficeSuite.ApplicationLauncher.Logging;
using System;

namespace OfficeSuite.ApplicationLauncher.CommandLine.Commands
{
    public class WpfOpenDriveFileCommand : WpfCommandLineCommand
    {
        private readonly string account;
        private readonly string fileKey;
        private readonly string filePath;
        private readonly string fileAccount;
        private readonly string xchangeCode;

        public WpfOpenDriveFileCommand(string account, string fileName, string fileKey, string filePath, string fileAccount, string xchangeCode, ILogger logger) : base(fileName, logger)
        {
            this.account = account ?? throw new ArgumentNullException(nameof(account));
            this.fileKey = fileKey ?? throw new ArgumentNullException(nameof(fileKey));
            this.filePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
            this.fileAccount = fileAccount ?? throw new ArgumentNullException(nameof(fileAccount));
            this.xchangeCode = xchangeCode ?? throw new ArgumentNullException(nameof(xchangeCode));
        }

        protected override string GetArguments()
        {
            // The builder takes fileKey first and account second, unlike the constructor's order;
            // all are plain strings, so a swap still compiles but sends the wrong value.
            return ArgumentsBuilder.GetOpenCloudFileArguments(fileKey, account, fileName, filePath, fileAccount, xchangeCode);
        }
    }
}
