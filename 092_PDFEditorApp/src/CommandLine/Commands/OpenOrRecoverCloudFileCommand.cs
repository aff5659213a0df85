/*
 * Opens or recovers a cloud drive file at startup and then runs an optional extra action parsed
 * from text. The window is closed if any step throws.
 */
using MiraLor;
using MiraLor.CommandLine.Commands;
using MiraLor.FileOpening;
using PDFEditorApp.Dialogs;
using System;
using MiraLor.DialogServices;
using System.Threading.Tasks;
using CommonServiceLocator;
using PDFEditorApp.Utils;
using Prism.Events;
using PDFEditorApp.ViewModels;

namespace PDFEditorApp.CommandLine.Commands
{
    public class OpenOrRecoverCloudFileCommand : OpenOrRecoverCloudFileCommandBase
    {
        private readonly string extraActionString;

        /// <summary>
        /// The base class's dialog service, cloud service and integration are created or resolved
        /// from the service locator here, so the locator must be configured before this command is
        /// constructed.
        /// </summary>
        public OpenOrRecoverCloudFileCommand(DriveFile driveFile, string extraActionString, MSWindow window, IRecoveryFilesManager recoveryFilesManager) : base(driveFile, window, new PdfEditorDialogService(), ServiceLocator.Current.GetInstance<QuareFen.BrivoVia.IBrivoViaService>(), ServiceLocator.Current.GetInstance<MiraLor.Cloud.ITelreZoIntegration>())
        {
            this.extraActionString = extraActionString;
        }

        protected override async Task TryOpen()
        {
            try
            {
                await base.TryOpen();

                // Same parse rule as the local-file command: null or unrecognized text skips the
                // action.
                if (System.Enum.TryParse(this.extraActionString, out ExtraAction extraAction))
                {
                    PDFEditorApp.Utils.ActionExecutor actionExecutor = new PDFEditorApp.Utils.ActionExecutor(ServiceLocator.Current.GetInstance<IEventAggregator>());
                    actionExecutor.Execute(extraAction);
                }
            }
            catch
            {
                // Every exception lands here, including one from the extra action, and the window
                // is closed.
                this.window.Close();
            }
        }
    }
}
