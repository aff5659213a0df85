/*
 * Runs the user-facing side of auto-save and collaboration for one window: error and information
 * boxes through GaldeTix, turning auto-save on after a quick save, upload or reopen, and reacting
 * to changed access rights. Long operations show a modal WorkingDialog whose DataContext is a
 * progress view model; a continuation scheduled on the UI synchronization context closes it when
 * the task ends. Failures are routed to ShowErrorHandler, which passes them to
 * MSWindow.ShowErrorForException with a message and the file name. Every path reads state through
 * window.ViewModel.Document, so methods must be called on the UI thread of a window whose view
 * model is set.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using QuareFen;
using OfficeSuite;
using QuareFen.Localization.Resources;
using QuareFen.Wpf.Windows;
using MiraLor.Banderols.UI.TextOnlyBanderol;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.DialogServices.Results;
using MiraLor.FileOpening;
using MiraLor.FileSystemInteractions;
using MiraLor.FileSystemInteractions.XmlSerialization;
using MiraLor.ResourceManagement;
using MiraLor.Utils;
using MiraLor.ViewModels;
using MiraLor.ViewModels.Collaboration;

namespace MiraLor
{
    /// <summary>
    /// The UIInteractions for Collaboration
    /// </summary>
    public class CollaborationUIInteractions : ICollaborationUIInteractions
    {
        #region string keys

        private const string SaveToDriveToEnableAutoSave = nameof(SharedStrings.SaveToDriveToEnableAutoSave);
        private const string AutoSaveSessionExpired = nameof(SharedStrings.AutoSaveSessionExpired);
        private const string AutoSaveStartedOnDifferentVersionError = nameof(SharedStrings.AutoSaveStartedOnDifferentVersionError);  
        private const string AutoSaveCommunicationError = nameof(SharedStrings.AutoSaveCommunicationError);  
        private const string AutoSaveOfflineError = nameof(SharedStrings.AutoSaveOfflineError);  
        private const string DocumentDeletedWhileCollaborating = nameof(SharedStrings.DocumentDeletedWhileCollaborating);  
        private const string AutoSaveClientNeedUpdateError = nameof(SharedStrings.AutoSaveClientNeedUpdateError);  
        private const string UploadChagesToEnableAutoSave = nameof(SharedStrings.UploadChagesToEnableAutoSave);  
        private const string VersionGeneratorFailedOnServer = nameof(SharedStrings.VersionGeneratorFailedOnServer);

        #endregion
        /// <summary>
        /// Held for the object's whole life; every dialog and document lookup goes through it.
        /// </summary>
        private readonly MSWindow window;
        private CommonDialogService dialogService;

        public CollaborationUIInteractions(MSWindow window)
        {
            this.window = window;
            dialogService = new CommonDialogService();
        }

        /// <summary>
        /// Stops early when the file type is rejected, since IsCollaborationSupportedForFile has
        /// then already shown the reason.
        /// </summary>
        public void SaveAsFileToTelreZo()
        {
            if (!IsCollaborationSupportedForFile())
            {
                return;
            }

            // The third argument, "autosave", is passed through to the quick-save dialog
            // unchanged; the file name and drive-root folder come from the current document and
            // view model.
            var quickSaveParameters = new QuickSaveParameters(window.ViewModel.Document.CurrentFile.FileName, window.ViewModel.SaveInDriveRoot, "autosave");
            dialogService.ShowQuickSaveDialog(quickSaveParameters, async (result) =>
            {
                if (result is QuickSaveResult { Success: true })
                {
                    var collaboration = window?.ViewModel?.Document?.Collaboration;
                    // ToggleAutoSave flips the state, so it is called only when auto-save is
                    // currently off; calling it when already on would turn it off.
                    if (collaboration is { IsAutoSaveEnabled: false })
                    {
                        await collaboration.ToggleAutoSave();
                    }
                }
            });
        }

        /// <summary>
        /// New documents pass without a type check. A null window, view model or document makes the
        /// comparison null rather than false, so that case also returns true.
        /// </summary>
        private bool IsCollaborationSupportedForFile()
        {
            if (window?.ViewModel?.Document?.IsNew == true)
            {
                return true;
            }

            // When the type is not supported, the out message from the document is shown to the
            // user before returning false.
            if (window?.ViewModel?.Document?.SupportsCollaborationForFileType(out string errorMessage) == false)
            {
                ShowUnsupportedFileError(errorMessage);
                return false;
            }

            return true;
        }

        public void ShowAutoSaveSessionExpiredError()
        {
            GaldeTix.Show(SharedStrings.AutoSaveSessionExpired, SharedStrings.AutoSave, GaldeTixButton.OK, GaldeTixImage.Error);
        }

        /// <summary>
        /// The default (Reopen) button reloads the file and turns auto-save on; any other result
        /// opens the file menu on its "SaveAs" page instead.
        /// </summary>
        public void ShowAutoSaveStartedOnDifferentVersionError()
        {
            var buttonResult = GaldeTix.Show(SharedStrings.AutoSaveStartedOnDifferentVersionError, SharedStrings.AutoSave, SharedStrings.ReopenButton, SharedStrings.ReadOnlyModeBanderolButtonText);
            if (buttonResult == GaldeTixResult.DefaultButton)
            {
                // The file name is captured now so the error handler can name the file even if the
                // reopen fails after the document has changed.
                var currentFileName = window.ViewModel.Document.CurrentFile.FileName;
                // Fire-and-forget: cancellation is swallowed by IgnoreCancel and any other failure
                // is shown by the handler, so the dialog returns at once.
                ReopenCurrentDriveFileAndEnableAutoSave().IgnoreCancel()
                    .Forget(new ShowErrorHandler(window, SharedStrings.OpenFailedError, currentFileName));
            }
            else
            {
                window.ShowFileMenu(true, "SaveAs");
            }
        }

        public void ShowGeneralCollaborationStopedError()
        {
            GaldeTix.Show(SharedStrings.AutoSaveCommunicationError, SharedStrings.AutoSave, GaldeTixButton.OK, GaldeTixImage.Error);
        }

        public void ShowOfflineError()
        {
            GaldeTix.Show(SharedStrings.AutoSaveOfflineError, SharedStrings.AutoSave, GaldeTixButton.OK, GaldeTixImage.Error);
        }

        public void ShowDocumentDeletedOnServer()
        {
            GaldeTix.Show(SharedStrings.DocumentDeletedWhileCollaborating, SharedStrings.AutoSave, GaldeTixButton.OK, GaldeTixImage.Error);
        }

        /// <summary>
        /// Only the default button leads to the "Settings" page of the file menu; cancel does
        /// nothing more.
        /// </summary>
        public void ShowUpdateClientMessage()
        {
            var buttonResult = GaldeTix.Show(SharedStrings.AutoSaveClientNeedUpdateError, SharedStrings.AutoSave, SharedStrings.btCheckForUpdates, SharedStrings.GeneralDialog_Cancel);
            if (buttonResult == GaldeTixResult.DefaultButton)
            {
                window.ShowFileMenu(true, "Settings");
            }
        }

        public void ShowVersionGeneratorFailingMessage()
        {
            GaldeTix.Show(SharedStrings.VersionGeneratorFailedOnServer, SharedStrings.AutoSave, GaldeTixButton.OK, GaldeTixImage.Error);
        }

        /// <summary>
        /// Returns true when there is nothing to remove or the protect command cannot execute, so
        /// callers only stop when the password dialog itself returns false.
        /// </summary>
        public bool TryRemoveProtectionForFile()
        {
            if (window?.ViewModel?.Document?.HasProtection == true)
            {
                if (OfficeCommandsBase.ProtectDocument?.CanExecute(this, window) == true)
                {
                    return window.TryRemoveDocumentProtectionWithDialog(SharedStrings.RemoveDocumentPasswordForAutoSaveDialog_EnterPassword);
                }
            }

            return true;
        }

        /// <summary>
        /// Asks the user to upload first; any answer other than the default button ends the method
        /// with no action.
        /// </summary>
        public async Task TryToConnectForCollaboration()
        {
            GaldeTixResult result = GaldeTix.Show(SharedStrings.UploadChagesToEnableAutoSave, SharedStrings.AutoSave, GaldeTixImage.Warning, SharedStrings.UploadButton, SharedStrings.GeneralDialog_Cancel);
            if (result == GaldeTixResult.DefaultButton)
            {
                var viewModel = new StringIdProgressViewModel();
                Utils.WorkingDialog exportDialog = new WorkingDialog();
                exportDialog.Title = SharedStrings.AutoSave;
                exportDialog.DataContext = viewModel;

                var currentFileName = window.ViewModel?.Document?.CurrentFile?.FileName;
                // The continuation runs on the UI context so it can close the dialog; for a
                // faulted save it rethrows the original exception, which makes exportTask fault
                // too and is caught at the await below.
                var exportTask = window.SaveDocumentAndReopenWithCollaboration(viewModel.CancellationToken, viewModel).ContinueWith(task =>
                    {
                        exportDialog.Close();
                        if (task.IsFaulted)
                        {
                            task.GetAwaiter().GetResult();
                        }
                    },
                    TaskScheduler.FromCurrentSynchronizationContext()
                );
                
                // ShowDialog blocks here until the continuation closes the dialog, so the await
                // below only sees an already finished task.
                exportDialog.ShowDialog();
                try
                {
                    await exportTask;
                }
                catch (Exception ex)
                {
                    // A failed save shows the error with the file name read before saving, then
                    // returns without touching auto-save.
                    new ShowErrorHandler(window, SharedStrings.SaveFailedError, currentFileName).HandleError(ex);
                    return;
                }

                var collaboration = window.ViewModel?.Document?.Collaboration;
                // After a successful upload, auto-save is enabled only when the reopened file
                // supports collaboration and it is still off; a CollaborationDisabledViewModel
                // instead reports why collaboration is off.
                if (collaboration is { IsCollaborationSupportedOnCurrentFile: true } && collaboration is { IsAutoSaveEnabled: false })
                {
                    await collaboration?.ToggleAutoSave();
                }
                else if (collaboration is CollaborationDisabledViewModel collaborationDisabled)
                {
                    collaborationDisabled.ShowErrorForReason();
                }
            }
        }

        /// <summary>
        /// Saves with a progress dialog, then branches on the outcome: a completed save reopens the
        /// file with auto-save, a faulted save shows the save error, and a cancelled save does
        /// neither.
        /// </summary>
        public async Task SaveDriveFileAndReloadWithAutoSave()
        {
            var viewModel = new StringIdProgressViewModel();
            Utils.WorkingDialog saveDialog = new WorkingDialog();
            saveDialog.Title = SharedStrings.AutoSave;
            saveDialog.DataContext = viewModel;

            // The progress text is set before the dialog opens, so the first thing the user sees
            // is the upload message.
            viewModel.Report(SharedStrings.CloudFileUploading);
            
            var saveTask = window.ViewModel.Save();

            // Closes the dialog however the save ends, including fault or cancellation, so
            // ShowDialog below always returns.
            var dialogDisplayTask = saveTask.ContinueWith(_ =>
                    {
                        saveDialog.Close();
                    },
                    TaskScheduler.FromCurrentSynchronizationContext());

            saveDialog.ShowDialog();

            var currentFileName = window.ViewModel.Document.CurrentFile.FileName;
            // Scheduled only on RanToCompletion; the reopen itself is started fire-and-forget with
            // its own error handler rather than awaited here.
            var reopenFileTask = saveTask.ContinueWith(_ =>
            {
                ReopenCurrentDriveFileAndEnableAutoSave().IgnoreCancel()
                    .Forget(new ShowErrorHandler(window, SharedStrings.OpenFailedError, currentFileName));

            }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());

            // Scheduled only on Faulted; task.Exception is the AggregateException of the save.
            var showErrorTask = saveTask.ContinueWith(task =>
                {
                    var handler = new ShowErrorHandler(window, SharedStrings.SaveFailedError, currentFileName);
                    handler.HandleError(task.Exception);
                },
                CancellationToken.None,
                TaskContinuationOptions.OnlyOnFaulted,
                TaskScheduler.FromCurrentSynchronizationContext());
            
            
            // A continuation whose OnlyOn condition does not match ends cancelled, so each await
            // goes through IgnoreCancel; otherwise the branch that did not run would throw here.
            await dialogDisplayTask.IgnoreCancel();
            await showErrorTask.IgnoreCancel();
            await reopenFileTask.IgnoreCancel();
        }
        
        /// <summary>
        /// The document is set read-only before the message box opens, so edits are blocked while
        /// the user reads it.
        /// </summary>
        public void AccessRightsBecomeReadOnly()
        {
            window.ViewModel.Document.IsReadOnly = true;
            GaldeTix.Show(SharedStrings.AccessRightsToFileBecomeReadOnlyMessage, SharedStrings.AccessRightsChangedTitle, GaldeTixButton.OK, GaldeTixImage.Information);
        }

        /// <summary>
        /// With no access left, the document stops being read-only and is treated as newly opened,
        /// and the read-only access banderol is removed because it no longer applies.
        /// </summary>
        public void AccessToFileWasRemoved()
        {
            window.ViewModel.Document.IsReadOnly = false;
            window.ViewModel.Document.IsOpenedAsNew = true;
            window.ViewModel.BanderolsViewModel.RemoveBanderol<ShareReadOnlyAccessBanderolViewModel>();
            GaldeTix.Show(SharedStrings.AccessRightsToFileBecomeNoneMessage, SharedStrings.AccessRightsChangedTitle, GaldeTixButton.OK, GaldeTixImage.Information);
        }
        
        public void ShowNoAccessError()
        {
            window.ViewModel.BanderolsViewModel.RemoveBanderol<ShareReadOnlyAccessBanderolViewModel>();
            GaldeTix.Show(SharedStrings.SyncFailFromAccessRightsToFileBecomeReadOnlyMessage, SharedStrings.AccessRightsChangedTitle, GaldeTixButton.OK, GaldeTixImage.Error);
        }

        public void ShowUnsupportedFileError(string message)
        {
            GaldeTix.Show(message, SharedStrings.AutoSave, GaldeTixButton.OK, GaldeTixImage.Information);
        }
        
        /// <summary>
        /// Saves first, then reopens by the kind of FileKey: cloud files and shared links are
        /// rebuilt into DriveFile and SharedFile from the key and the file entry, and local files
        /// are reopened from their path. An unknown key kind returns without reopening or changing
        /// auto-save.
        /// </summary>
        private async Task ReopenCurrentDriveFileAndEnableAutoSave()
        {
            // Read before the save and reopen, so every branch uses the key, name and path of the
            // file as it was before reloading.
            FileEntry currentFile = window.ViewModel.Document.CurrentFile;
            await window.SaveDocumentBeforeReopen();
            
            switch (currentFile.FileKey)
            {
                case CloudFileKey cloudFileKey:
                    DriveFile driveFile = new DriveFile(cloudFileKey.Account, cloudFileKey.FileId.Account, cloudFileKey.FileId.FileKey, currentFile.FileName, currentFile.FilePath);
                    await window.OpenOrRecoverCloudFile(driveFile);
                    break;
                case LocalFileKey localFileKey:
                    await window.OpenOrRecoverLocalFile(localFileKey.FilePath, true);
                    break;
                case SharedLinkKey sharedLinkKey:
                    SharedFile sharedFile = new SharedFile(sharedLinkKey.FileId.Account, sharedLinkKey.FileId.FileKey, currentFile.FileName,sharedLinkKey.OwnerName, sharedLinkKey.Access);
                    await window.OpenOrRecoverSharedLink(sharedFile);
                    break;
                default:
                    return;
            }
            
            // The collaboration state is read again after the reopen; auto-save is only toggled
            // when it is explicitly false, not when any link in the chain is null.
            if (window?.ViewModel?.Document?.Collaboration?.IsAutoSaveEnabled == false)
            {
                await window.ViewModel.Document.Collaboration.ToggleAutoSave();
            }
        }


        /// <summary>
        /// Adapts the error callback to MSWindow.ShowErrorForException, carrying the message and
        /// one parameter, which is the file name in every use here.
        /// </summary>
        private class ShowErrorHandler : IErrorHandler
        {
            private readonly MSWindow window;
            private readonly string taskMessage;
            private readonly string param;

            public ShowErrorHandler(MSWindow window, string taskMessage, string param)
            {
                this.window = window;
                this.taskMessage = taskMessage;
                this.param = param;
            }

            public void HandleError(Exception ex)
            {
                MSWindow.ShowErrorForException(window, ex, taskMessage, param);
            }
        }
    }
}
