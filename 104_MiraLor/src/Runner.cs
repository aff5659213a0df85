using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using MiraLor.Utils.UriProtocols;
using QuareFen.Modules;
using QuareFen.Windows.CommandLine;

namespace MiraLor.InstanceRunner
{
    /// <summary>
    /// Starts one of the suite's apps through its protocol with a file that the caller hands it.
    /// </summary>
    public static partial class Runner
    {
        /// <summary>
        /// The editor opens the file as a temporary, unsaved document and then runs extraAction, the
        /// name of an ExtraAction. The launch is not awaited: whether an app handles the protocol is
        /// not reported back.
        /// </summary>
        public static void OpenTemporaryFileInGalleTra(string filePath, string extraAction)
        {
            _ = new ProtocolLauncher().Launch(Modules.PdfExtra,
                ArgumentsBuilder.GetOpenTemporaryFileArguments(filePath),
                ArgumentFormatter.FormatWithQuotes("extra-action", extraAction));
        }

        /// <summary>
        /// Opens the local file in the app of the module; the task ends once the protocol is launched.
        /// </summary>
        public static Task OpenLocalFileAsync(string filePath, Modules module)
        {
            return new ProtocolLauncher().Launch(module, ArgumentsBuilder.GetOpenLocalFileArguments(filePath));
        }

        /// <summary>
        /// As OpenLocalFileAsync, without waiting for the launch.
        /// </summary>
        public static void OpenLocalFile(string filePath, Modules module)
        {
            _ = OpenLocalFileAsync(filePath, module);
        }

        /// <summary>
        /// Opens the file in a new instance of the running program (OpenInSameModule), as the
        /// methods below do with theirs.
        /// </summary>
        public static void OpenLocalFile(string filePath)
        {
            OpenInSameModule(ArgumentsBuilder.GetOpenLocalFileArguments(filePath));
        }

        /// <summary>
        /// extraAction: the name of an ExtraAction that the new instance runs once the file is open.
        /// </summary>
        public static void OpenLocalFile(string filePath, string extraAction)
        {
            OpenInSameModule(ArgumentsBuilder.GetOpenLocalFileArguments(filePath, extraAction));
        }

        /// <summary>
        /// tempFileName: the name the document shows; null keeps the file's own.
        /// </summary>
        public static void OpenTemporaryFile(string filePath, string tempFileName)
        {
            OpenInSameModule(tempFileName == null
                ? ArgumentsBuilder.GetOpenTemporaryFileArguments(filePath)
                : ArgumentsBuilder.GetOpenTemporaryFileArguments(filePath, tempFileName));
        }

        /// <summary>
        /// A revision of a document (e.g. the part a signature covers), opened as a file that is
        /// deleted when its window closes.
        /// </summary>
        public static void OpenDocumentRevision(string filePath)
        {
            OpenInSameModule(ArgumentsBuilder.GetOpenDocumentRevisionArguments(filePath));
        }

        public static void OpenCloudFileRevision(string account, string fileAccount, string fileKey, string version, string fileName)
        {
            OpenInSameModule(ArgumentsBuilder.GetOpenCloudFileRevisionArguments(account, fileAccount, fileKey, version, fileName));
        }

        public static void OpenSharedLink(string fileAccount, string fileKey, string fileName)
        {
            OpenInSameModule(ArgumentsBuilder.GetOpenSharedLinkArguments(fileAccount, fileKey, fileName));
        }

        public static void CreateNewFileFromClipboard()
        {
            OpenInSameModule(ArgumentsBuilder.GetCreateNewFileFromClipboardArguments());
        }

        public static void CreateNewFileWithBlankPage(double width, double height)
        {
            OpenInSameModule(ArgumentsBuilder.GetCreateNewFileWithBlankPageArguments(width, height));
        }

        public static void CreateNewFileFromScanner(IEnumerable<string> sourceFiles, double horizontalDpi, double verticalDpi, bool shouldRecognizeText, IEnumerable<string> recognizeTextLanguages)
        {
            OpenInSameModule(ArgumentsBuilder.GetCreateNewFileFromScannerArguments(sourceFiles, horizontalDpi, verticalDpi, shouldRecognizeText, recognizeTextLanguages));
        }

        /// <summary>
        /// Starts another program of the suite, exeFileName in its install folder, which then shows
        /// the purchase the user left unfinished.
        /// </summary>
        public static void OpenModuleWithAbandonedPurchase(string exeFileName, string programLocation)
        {
            Process.Start(new ProcessStartInfo(System.IO.Path.Combine(programLocation, exeFileName), ArgumentFormatter.Format(Arguments.ShowAbandonedPurchase)) { UseShellExecute = false });
        }

        /// <summary>
        /// Starts the running program's executable again with the given command line.
        /// </summary>
        public static void OpenInSameModule(string arguments)
        {
            string executable = Process.GetCurrentProcess().MainModule.FileName;
            Process.Start(new ProcessStartInfo(executable, arguments) { UseShellExecute = false });
        }
    }
}
