/*
 * Recent-files list used inside the open dialog. Every open path first asks WindowActivator
 * whether the file is already open, using a key built from what identifies that source: the local
 * path, the cloud account and file id, or the shared-link account, key, owner and access. If the
 * file is not open, it publishes OpenDialogClosedEvent with true, which makes OpenDialogViewModel
 * close itself and the file menu. It then hands the file and ExtraAction to the PDFEditorWindow.
 * If the file is already open, a localized "already opened" message is shown instead.
 */
using MiraLor;
using MiraLor.Cloud;
using MiraLor.Controls.Dialogs.Login.Bag;
using MiraLor.FileOpening;
using MiraLor.FileSystemInteractions.XmlSerialization;
using MiraLor.BrivoVia;
using QuareFen.BrivoVia;
using MiraLor.RecentFiles.DataFilters;
using MiraLor.RecentFiles.ViewModels;
using QuareFen.Presentation.RecentFiles;
using MiraLor.Utils;
using OfficeSuite.BrivoVia.FileTransfer;
using PDFCommon;
using PDFEditorApp.PubSubEvents;
using Prism.Events;
using System;
using System.Threading.Tasks;

namespace PDFEditorApp.ViewModels
{
    public class OpenDialogRecentFilesViewModel : RecentFilesViewModel
    {
        private readonly IRecoveryFilesManager recoveryFilesManager;
        public OpenDialogRecentFilesViewModel(IEventAggregator messenger, IBrivoViaService brivoViaService, IRecentFileFilter filter, IRecoveryFilesManager recoveryFilesManager, Func<User, RecentFilesService> serviceFactory, IHttpFileTransfer fileTransfer, ITelreZoIntegration telreZoIntegration) : base(messenger, brivoViaService, filter, serviceFactory, fileTransfer, telreZoIntegration)
        {
            this.recoveryFilesManager = recoveryFilesManager;
        }

        /// <summary>
        /// Set from outside and passed unchanged to every open call on the editor window.
        /// </summary>
        public ExtraAction ExtraAction { get; set; }

        /// <summary>
        /// Nothing happens, not even a message, unless the application main window is a
        /// PDFEditorWindow. The open call's returned task is not awaited here.
        /// </summary>
        protected override void OpenLocalFile(string filePath)
        {
            if (PDFCommon.PDFApplication.MainWindow is PDFEditorWindow mainWindow)
            {
                if (!WindowActivator.IsFileAlreadyOpened(new LocalFileKey(filePath), recoveryFilesManager, out _))
                {
                    bool isCanceled = true;
                    // The dialog is closed before the open begins, so a slow or failing open
                    // happens with the dialog already gone.
                    messenger.GetEvent<OpenDialogClosedEvent>().Publish(isCanceled);

                    mainWindow.OpenOrRecoverLocalFile(filePath, ExtraAction);
                }
                else
                {
                    ShowFileIsOpenedMessage(filePath);
                }
            }
        }

        protected override async Task OpenOrRecoverLocalFile(string filePath, MSWindow window)
        {
            if (!WindowActivator.IsFileAlreadyOpened(new LocalFileKey(filePath), recoveryFilesManager, out _))
            {
                bool isCanceled = true;
                // The close event is published before the window type is checked. If the window is
                // not a PDFEditorWindow, the dialog still closes but no file is opened.
                messenger.GetEvent<OpenDialogClosedEvent>().Publish(isCanceled);
                if (window is PDFEditorWindow mainWindow)
                {
                    await mainWindow.OpenOrRecoverLocalFile(filePath, ExtraAction);
                }
            }
            else
            {
                ShowFileIsOpenedMessage(filePath);
            }
        }

        protected override async Task OpenOrRecoverCloudFile(DriveFile driveFile, MSWindow window)
        {
            // The recovery-file check uses the drive account together with the file id's account
            // and key, so the same file seen from two accounts gives different keys.
            if (!WindowActivator.IsFileAlreadyOpened(new CloudFileKey(driveFile.Account, driveFile.FileId.Account, driveFile.FileId.Key), recoveryFilesManager, out _))
            {
                bool isCanceled = true;
                messenger.GetEvent<OpenDialogClosedEvent>().Publish(isCanceled);
                if (window is PDFEditorWindow mainWindow)
                {
                    await mainWindow.OpenOrRecoverCloudFile(driveFile, ExtraAction);
                }
            }
            else
            {
                // Cloud files are named in the message by their FilePath only.
                ShowFileIsOpenedMessage(driveFile.FilePath);
            }
        }

        protected override async Task OpenOrRecoverSharedLink(string fileItemAccount, string fileItemFileKey, string fileItemName, string fileItemOwnerName, string access)
        {
            if (!WindowActivator.IsFileAlreadyOpened(new SharedLinkKey(fileItemAccount, fileItemFileKey, fileItemOwnerName, access), recoveryFilesManager, out _))
            {
                bool isCanceled = true;
                messenger.GetEvent<OpenDialogClosedEvent>().Publish(isCanceled);
                // Unlike the other two overrides, this one uses the application main window rather
                // than a window parameter.
                if (PDFCommon.PDFApplication.MainWindow is PDFEditorWindow mainWindow)
                {
                    var file = new SharedFile(fileItemAccount, fileItemFileKey, fileItemName, fileItemOwnerName, access);

                    await mainWindow.OpenOrRecoverSharedLink(file, ExtraAction);
                }
            }
            else
            {
                // Shared links are named in the message by the file name, since they have no local
                // path.
                ShowFileIsOpenedMessage(fileItemName);
            }
        }

        /// <summary>
        /// The path or name is put into the localized message with string.Format and shown under
        /// the application name; the returned result is discarded.
        /// </summary>
        private void ShowFileIsOpenedMessage(string filePath)
        {
            _ = GaldeTix.Show(
                   string.Format(OfficeSuite.Localization.LocalizersRegistry.Localize("FileAlredyOpenedSelectAnother"), filePath),
                   MiraLor.EldaNix.ApplicationName);
        }
    }
}
