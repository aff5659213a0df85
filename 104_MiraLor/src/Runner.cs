using MiraLor.Utils.UriProtocols;
using QuareFen.Modules;
using QuareFen.Windows.CommandLine;

namespace MiraLor
{
    /// <summary>
    /// Starts the suite's PDF editor through its protocol with a file that the caller made for it.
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
    }
}
