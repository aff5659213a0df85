/*
 * Turns parsed startup arguments into the command the app runs first. Open-file, cloud-file and
 * shared-link requests get this app's command types, each carrying an optional extra-action value.
 * The default path picks, in order: a scanner import, a clipboard import, a blank-page document,
 * the base handling for document revisions, or else the file menu on Home.
 */
using System.Collections.Generic;
using System.Linq;
using CommonServiceLocator;
using MiraLor;
using MiraLor.CommandLine.Commands;
using MiraLor.FileOpening;
using Prism.Events;
using PDFCommon;
using PDFCommon.CommandLine.Commands;
using PDFEditorApp.CommandLine.Commands;
using OpenFileCommand = PDFEditorApp.CommandLine.Commands.OpenFileCommand;
using OpenFileMenuCommand = MiraLor.CommandLine.Commands.OpenFileMenuCommand;
using OpenOrRecoverCloudFileCommand = PDFEditorApp.CommandLine.Commands.OpenOrRecoverCloudFileCommand;

namespace PDFEditorApp.CommandLine
{
    public class PdfEditorStartupCommandFactory : PdfStartupCommandFactory
    {
        public PdfEditorStartupCommandFactory(MSWindow window, IEventAggregator messenger) : base(window, messenger)
        {
        }

        protected override IStartupCommand CreateOpenFileCommand(Dictionary<string, string> arguments)
        {
            // The indexer throws KeyNotFoundException when open-file is absent. extra-action is
            // optional and stays null when missing, which the command treats as no action.
            var filePath = arguments["open-file"];
            arguments.TryGetValue("extra-action", out var extraAction);
            return new OpenFileCommand(
                filePath,
                extraAction,
                this._window,
                this._recoveryFilesManager);
        }

        protected override IStartupCommand CreateOpenCloudFileCommand(Dictionary<string, string> arguments)
        {
            var driveFile = this.CreateDriveFileArgument(arguments);
            arguments.TryGetValue("extra-action", out var extraAction);
            return new OpenOrRecoverCloudFileCommand(
                driveFile,
                extraAction,
                this._window,
                this._recoveryFilesManager);
        }

        protected override IStartupCommand CreateOpenSharedLinkCommand(Dictionary<string, string> arguments)
        {
            // All three shared-link keys are required; any missing one throws
            // KeyNotFoundException.
            var account = arguments["shared-link-file-account"];
            var key = arguments["shared-link-file-key"];
            var name = arguments["shared-link-file-name"];
            arguments.TryGetValue("extra-action", out var extraAction);

            return new CreateOpenSharedLinkCommand(
                account,
                key,
                name,
                this._window,
                extraAction);
        }

        /// <summary>
        /// The checks run in a fixed order, and arguments matching several cases take the first:
        /// scanned files win over the clipboard, and the clipboard wins over a blank page.
        /// </summary>
        protected override IStartupCommand CreateDefaultCommand(IDictionary<string, string> arguments)
        {
            if (arguments.TryGetValue("scanned-source-file", out string scannedFiles) &&
                !string.IsNullOrWhiteSpace(scannedFiles))
            {
                // Paths are separated by semicolons: "a.png;b.png" yields two entries. Empty
                // entries, for example from a trailing semicolon, are kept.
                var filesList = scannedFiles.Split(';').ToList();
                // A missing DPI becomes 0. A present but non-numeric value makes double.Parse,
                // which uses the current culture, throw FormatException.
                var horizontalDpi = arguments.ContainsKey("scanned-source-file-horizontal-dpi") ? double.Parse(arguments["scanned-source-file-horizontal-dpi"]) : 0;
                var verticalDpi = arguments.ContainsKey("scanned-source-file-vertical-dpi") ? double.Parse(arguments["scanned-source-file-vertical-dpi"]) : 0;

                // bool.Parse accepts only "true" or "false" in any letter case; other text throws.
                var shouldRecognizeText = arguments.ContainsKey("should-recognize-text") ? bool.Parse(arguments["should-recognize-text"]) : false;

                List<string> languages = null;
                if (arguments.TryGetValue("recognize-text-languages", out string languagesString) &&
                    !string.IsNullOrWhiteSpace(languagesString))
                {
                    languages = languagesString.Split(';').ToList();
                }

                // Recognition needs at least one language, so without languages the request is
                // dropped even when should-recognize-text was true.
                if (languages == null || !languages.Any())
                {
                    shouldRecognizeText = false;
                }

                // The cast throws if the window is not a PDFMainWindow; the same holds for the
                // clipboard and blank-page branches.
                return new CreateNewFileFromScannerCommand((PDFCommon.PDFMainWindow)this._window, filesList, horizontalDpi, verticalDpi, shouldRecognizeText, languages);
            }

            if (arguments.ContainsKey("clipboard"))
            {
                return new CreateNewFileFromClipboardCommand((PDFCommon.PDFMainWindow)this._window);
            }

            if (arguments.ContainsKey("blank-page"))
            {
                // Each missing dimension falls back to its own default, so giving only the width
                // yields that width by 700.
                var width = arguments.ContainsKey("blank-page-width") ? double.Parse(arguments["blank-page-width"]) : 400;
                var height = arguments.ContainsKey("blank-page-height") ? double.Parse(arguments["blank-page-height"]) : 700;
                return new CreateNewFileWithBlankPageCommand((PDFCommon.PDFMainWindow)this._window, width, height);
            }
            // Revision opening is left to the base factory.
            if (arguments.ContainsKey("open-document-revision"))
            {
                return base.CreateDefaultCommand(arguments);
            }

            // With no recognized option, the file menu command opens on Home.
            return new OpenFileMenuCommand(this._window, "Home", false);
        }
    }
}
