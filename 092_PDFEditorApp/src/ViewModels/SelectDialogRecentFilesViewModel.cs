/*
 * Turns the recent-files list into a picker. Instead of opening or recovering a file, each
 * override wraps the chosen item in a dialog result and publishes it on SelectDialogClosedEvent
 * through the inherited messenger. SelectFilesDialogViewModel subscribes to that event and closes
 * with the result. No override uses the window argument, and the task-returning overrides finish
 * before they return.
 */
using PDFEditorApp.Dialogs.Results;
using MiraLor.Controls.Dialogs.Login.Bag;
using Prism.Events;
using System;
using MiraLor;
using MiraLor.Cloud;
using MiraLor.BrivoVia;
using QuareFen.BrivoVia;
using MiraLor.RecentFiles.DataFilters;
using MiraLor.RecentFiles.ViewModels;
using OfficeSuite.Localization;
using OfficeSuite.BrivoVia.FileTransfer;
using PDFEditorApp.PubSubEvents;
using QuareFen.Framework.Wpf.DialogService;
using System.Threading.Tasks;
using MiraLor.FileOpening;
using QuareFen.Presentation.RecentFiles;

namespace PDFEditorApp.ViewModels
{
    public class SelectDialogRecentFilesViewModel : RecentFilesViewModel
    {
        private readonly IBrivoViaService brivoViaService;

        public SelectDialogRecentFilesViewModel(IEventAggregator messenger, IBrivoViaService brivoViaService,
            IRecentFileFilter filter,
            Func<User, RecentFilesService> serviceFactory, IHttpFileTransfer fileTransfer, ITelreZoIntegration telreZoIntegration)
            : base(messenger, brivoViaService, filter, serviceFactory, fileTransfer, telreZoIntegration)
        {
            // Kept here so the cloud override can read the signed-in User when it builds the
            // result.
            this.brivoViaService = brivoViaService;
        }

        protected override void OpenLocalFile(string filePath)
        {
            // Plain open and open-or-recover both produce the same single-file result, so no
            // recovery step runs from this list.
            IDialogResult result = new LocalFileSelectedResult(filePath);
            SendResult(result);
        }

        protected override Task OpenOrRecoverLocalFile(string filePath, MSWindow window)
        {
            IDialogResult result = new LocalFileSelectedResult(filePath);
            SendResult(result);
            // Nothing is awaited; the task is already complete by the time the result has been
            // published.
            return Task.CompletedTask;
        }

        protected override Task OpenOrRecoverCloudFile(DriveFile driveFile, MSWindow window)
        {
            IDialogResult result = new CloudFileSelectedResult(driveFile.FileId, driveFile.Name, brivoViaService.User);
            SendResult(result);
            return Task.CompletedTask;
        }

        protected override Task OpenOrRecoverSharedLink(string fileItemAccount, string fileItemFileKey, string fileItemName, string fileItemOwnerName, string access)
        {
            // A shared link becomes a FileId built from account and key, plus the name. Owner name
            // and access are not carried into the result.
            IDialogResult result = new SharedFileSelectedResult(new OfficeSuite.BrivoVia.Data.FileId { Account = fileItemAccount, Key = fileItemFileKey }, fileItemName);
            SendResult(result);
            return Task.CompletedTask;
        }

        private void SendResult(IDialogResult dialogResult)
        {
            messenger.GetEvent<SelectDialogClosedEvent>().Publish(dialogResult);
        }
    }
}
