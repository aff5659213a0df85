using System.Collections.Generic;
using MiraLor;
using MiraLor.CommandLine.Commands;
using Prism.Events;

namespace PDFCommon.CommandLine.Commands
{
    /// <summary>
    /// The PDF programs' start commands: a file given to open opens in the PDF window, which
    /// closes when it fails; a temporary file or a document revision opens as an unsaved copy;
    /// with no document to open, the file menu's Open page shows.
    /// </summary>
    public class PdfStartupCommandFactory : StartupCommandFactory
    {
        public PdfStartupCommandFactory(MSWindow window, IEventAggregator messenger) : base(window, messenger)
        {
        }

        protected override IStartupCommand CreateOpenFileCommand(Dictionary<string, string> arguments)
        {
            return new OpenFileCommand(arguments["open-file"], _window, _recoveryFilesManager);
        }

        protected override IStartupCommand CreateOpenTemporaryFileCommand(Dictionary<string, string> arguments)
        {
            arguments.TryGetValue("temp-file-name", out string tempFileName);
            return new OpenTemporaryFileCommand(arguments["open-temporary-file"], false, tempFileName, (PDFMainWindow)_window);
        }

        /// <summary>
        /// "open-document-revision" names the revision's file (ArgumentsBuilder.GetOpenDocumentRevisionArguments).
        /// </summary>
        protected override IStartupCommand CreateDefaultCommand(IDictionary<string, string> arguments)
        {
            if (arguments.TryGetValue("open-document-revision", out string revisionFile))
            {
                return new OpenTemporaryFileCommand(revisionFile, true, null, (PDFMainWindow)_window);
            }

            return new OpenFileMenuCommand(_window);
        }
    }
}
