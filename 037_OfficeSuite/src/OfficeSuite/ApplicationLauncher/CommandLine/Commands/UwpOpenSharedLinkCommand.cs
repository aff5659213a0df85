/*
 * Protocol-launched shared-link command: GetArguments passes the stored file account and key, with
 * the inherited fileName, to ArgumentsBuilder, and the base Execute hands the result to the
 * launcher.
 */
using MiraLor.CommandLine;
using OfficeSuite.ApplicationLauncher.Logging;
using System;

namespace OfficeSuite.ApplicationLauncher.CommandLine.Commands
{
    public class UwpOpenSharedLinkCommand : UwpCommandLineCommand
    {
        private readonly string fileAccount;
        private readonly string fileKey;

        public UwpOpenSharedLinkCommand(string fileAccount, string fileKey, string fileName, ILogger logger) : base(fileName, logger)
        {
            // A null account or key throws here, so GetArguments never sees null.
            this.fileAccount = fileAccount ?? throw new ArgumentNullException(nameof(fileAccount));
            this.fileKey = fileKey ?? throw new ArgumentNullException(nameof(fileKey));
        }

        protected override string GetArguments()
        {
            return ArgumentsBuilder.GetOpenSharedLinkArguments(fileAccount, fileKey, fileName);
        }
    }
}
