/*
 * Opens a cloud or shared-link file from the command line. When the window is a PDFEditorWindow
 * and the extra-action text parses as an ExtraAction, the file and that action go to the window;
 * otherwise the base opening logic runs.
 */
using System.Threading.Tasks;
using MiraLor.CommandLine.Commands;
using MiraLor.FileOpening;
using PDFEditorApp.ViewModels;

namespace PDFEditorApp.CommandLine.Commands
{
    public class CreateOpenSharedLinkCommand : OpenSharedLinkCommand
    {
        private readonly string extraActionString;

        public CreateOpenSharedLinkCommand(string fileAccount, string fileKey, string fileName, MiraLor.MSWindow window, string extraAction) : base(fileAccount, fileKey, fileName, window)
        {
            this.extraActionString = extraAction;
        }

        protected override Task OpenOrRecoverCloudFile(DriveFile driveFile)
        {
            var pdfWindow = this._window as PDFEditorWindow;
            // Enum.TryParse returns false for null, so a missing extra action takes the base path.
            // The parse is case-sensitive and also accepts numeric text.
            if (pdfWindow == null || !System.Enum.TryParse(this.extraActionString, out ExtraAction extraAction))
            {
                return base.OpenOrRecoverCloudFile(driveFile);
            }

            return pdfWindow.OpenOrRecoverCloudFile(driveFile, extraAction);
        }

        /// <summary>
        /// Same fallback rule as for cloud files, but the window's OpenOrRecoverSharedLink handles
        /// the file.
        /// </summary>
        protected override Task OpenOrRecoverSharedFile(SharedFile sharedFile)
        {
            var pdfWindow = this._window as PDFEditorWindow;
            if (pdfWindow == null || !System.Enum.TryParse(this.extraActionString, out ExtraAction extraAction))
            {
                return base.OpenOrRecoverSharedFile(sharedFile);
            }

            return pdfWindow.OpenOrRecoverSharedLink(sharedFile, extraAction);
        }
    }
}
