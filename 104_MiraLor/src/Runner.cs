using System.Threading.Tasks;
using MiraLor.Utils.UriProtocols;
using QuareFen.Modules;
using QuareFen.Windows.CommandLine;

namespace MiraLor.InstanceRunner
{
    /// <summary>
    /// Starts one of the suite's apps through its protocol with a file that the caller hands it.
    /// </summary>
    public static class Runner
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
    }
}
