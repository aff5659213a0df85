/*
 * Chooses the PDF app's startup command from parsed command-line arguments: a non-null
 * open-temporary-file value gives OpenTemporaryFileCommand, otherwise the default is
 * OpenFileMenuCommand, and file-path arguments get OpenFileCommand.
 */
using MiraLor;
using MiraLor.CommandLine.Commands;
using MiraLor.Commands;
using System.Collections.Generic;

namespace PDFApp.CommandLine.Commands
{
    public class PdfStartupCommandFactory : StartupCommandFactory
    {
        internal const string OpenTemporaryFileArgument = "open-temporary-file";
        internal const string DocumentRevisionArgument = "document-revision";

        public PdfStartupCommandFactory(MSWindow window, IRecentGlobalCommands recentGlobalCommands) : base(window, recentGlobalCommands)
        {
        }

        protected override IStartupCommand CreateDefaultCommand(IDictionary<string, string> arguments)
        {
            // The document-revision flag counts by key presence alone, whatever its value:
            // {open-temporary-file: a.pdf, document-revision: null} opens a.pdf as a revision. The
            // window must be a MainWindow, or the cast throws.
            if (arguments.ContainsKey(OpenTemporaryFileArgument) &&
                arguments[OpenTemporaryFileArgument] != null)
            {
                return new OpenTemporaryFileCommand(arguments[OpenTemporaryFileArgument], arguments.ContainsKey(DocumentRevisionArgument), (MainWindow)_window, _window.Dispatcher);
            }
            return new OpenFileMenuCommand(_window, _window.Dispatcher);
        }

        protected override IStartupCommand CreateOpenFileCommand(string argument)
        {
            return new OpenFileCommand(argument, _window, _window.Dispatcher);
        }
    }
}
