/*
 * Process-started shared-link command: the file account and key, both required non-null, go with
 * fileName into ArgumentsBuilder.GetOpenSharedLinkArguments, the same call the protocol-launched
 * variant makes.
 */
using MiraLor.CommandLine;
using OfficeSuite.ApplicationLauncher.Logging;
using System;

namespace OfficeSuite.ApplicationLauncher.CommandLine.Commands
{
    public class WpfOpenSharedLinkCommand : WpfCommandLineCommand
    {
        private readonly string fileAccount;
        private readonly string fileKey;

        public WpfOpenSharedLinkCommand(string fileAccount, string fileKey, string fileName, ILogger logger) : base(fileName, logger)
        {
            this.fileAccount = fileAccount ?? throw new ArgumentNullException(nameof(fileAccount));
            this.fileKey = fileKey ?? throw new ArgumentNullException(nameof(fileKey));
        }

        protected override string GetArguments()
        {
            return ArgumentsBuilder.GetOpenSharedLinkArguments(fileAccount, fileKey, fileName);
        }
    }
}
