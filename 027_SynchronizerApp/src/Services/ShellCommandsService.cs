/*
 * Carries out shell context-menu commands: open in web, share, version history, and moving items
 * into the synced folder. Each public method queues its work on the UI dispatcher and returns at
 * once, so failures surface as dialogs, toasts or log entries, not to the caller. Open, share and
 * history first resolve the path to a synced node through PrepareAndCheckNodeData. They then
 * either build a URL or publish a messenger event. Moving uses the shell file operation with an
 * undo record and then selects the last moved item in Explorer.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.Cloud;
using MiraLor.DialogServices;
using NativeWrappers.FileOperation;
using NativeWrappers.FileOperation.Exceptions;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using Synchronizer.Common;
using Synchronizer.Common.Events;
using Synchronizer.Core.Synchronization;
using Synchronizer.Ipc.Services;
using Synchronizer.Ipc.Services.Exceptions;
using Synchronizer.Localization.Resources;
using Synchronizer.Storage.Contracts;
using SynchronizerApp.DialogServices;
using SynchronizerApp.Dialogs.DialogParameters;
using SynchronizerApp.Messages;
using SynchronizerApp.Web;
using FileOperationFlags = NativeWrappers.FileOperation.Flags.FileOperationFlags;

namespace SynchronizerApp.Services
{
    public class ShellCommandsService(
        IFiles files,
        ISyncedNodeRepository syncedNodeRepository,
        IDispatcher uiDispatcher,
        IToastNotificationsService toastNotificationsService,
        WidgetWindowService mainWindowService,
        ILogger logger,
        IMessenger messenger,
        ISynchronizerUrlBuilder urlBuilder,
        IProcessStarter processStarter,
        IDialogService dialogService) : IShellCommandsService
    {
        /// <summary>
        /// Both flags ask the shell to keep the move undoable. The first is used on Windows 8 and
        /// later, the second on earlier versions, as chosen by GetMoveFileOperationFlagsForOS.
        /// </summary>
        private const FileOperationFlags DefaultMoveFileOperationFlags =
            FileOperationFlags.FOFX_ADDUNDORECORD;

        private const FileOperationFlags DefaultMoveFileOperationFlagsWin7 =
            FileOperationFlags.FOF_ALLOWUNDO;

        /// <summary>
        /// Set from outside. While it is null, moves do nothing and the other commands show an
        /// error, because PrepareAndCheckNodeData throws.
        /// </summary>
        public ISyncUser SyncUser { get; set; }

        public void OpenInWeb(string fullPath)
        {
            // The queued call is not awaited, so OpenInWeb returns before the URL is even built.
            uiDispatcher.InvokeAsync(async () => { await ExecuteOpenInWeb(fullPath); });
        }

        public void ShareFile(string fullPath, CancellationToken ct)
        {
            uiDispatcher.InvokeAsync(() =>
            {
                ExecuteShareLink(fullPath);
            });
        }

        public void ShowVersionHistory(string fullPath)
        {
            uiDispatcher.InvokeAsync(() =>
            {
                ExecuteVersionHistory(fullPath);
            });
        }

        public void MoveToTelreZo(string[] selectedPaths)
        {
            uiDispatcher.InvokeAsync(() =>
            {
                ExecuteMoveToTelreZo(selectedPaths);
            });
        }

        private void ExecuteMoveToTelreZo(string[] selectedPaths)
        {
            // Without a user there is no target folder, so the move is dropped without a message.
            if (SyncUser == null) return;

            try
            {
                var elranexFolderPath = SyncUser.RootPath;
                // A root that is empty or no longer exists stops the whole batch with an error
                // dialog before any item is moved.
                if (string.IsNullOrEmpty(elranexFolderPath) || !Directory.Exists(elranexFolderPath))
                {
                    var title = QuareFen.Localization.Resources.SharedStrings.ErrorTitle;
                    var message = DriveStrings.OSS_MoveToTelreZoTelreZoFolderMissing;
                    dialogService.ShowErrorMessage(message, title);
                    return;
                }
                
                string lastMovedFilePath = null;

                foreach (var selectedPath in selectedPaths)
                {
                    var fileInfo = new FileInfo(selectedPath);

                    // Items already under the synced folder are skipped. The prefix test is
                    // case-insensitive and only matches at a folder boundary.
                    if (PathIsInsideFolder(fileInfo.FullName, elranexFolderPath))
                    {
                        continue;
                    }

                    // The target keeps the item's own name directly under the root. It is recorded
                    // only after the shell operation completes without a ShellOperationException.
                    string filePathInElranexFolder = Path.Combine(elranexFolderPath, fileInfo.Name);

                    try
                    {
                        using(var shellMove = new NativeWrappers.FileOperation.FileOperation())
                        {
                            FileOperationFlags flagsForOS = GetMoveFileOperationFlagsForOS();

                            // Flags must be set before MoveItem queues the move; PerformOperations
                            // then carries out the queued move.
                            shellMove.SetOperationFlags(flagsForOS);
                            shellMove.MoveItem(selectedPath, elranexFolderPath, fileInfo.Name);
                            shellMove.PerformOperations();
                        }

                        lastMovedFilePath = filePathInElranexFolder;
                    }
                    catch (ShellOperationException ex)
                    {
                        // A failed item is logged, and the loop continues with the next selected
                        // path.
                        logger.LogError("Shell move failed: ", ex);
                    }
                }
                
                // Only the last successful move is shown in Explorer; if no item moved, Explorer
                // is not opened.
                if (lastMovedFilePath != null)
                {
                    OpenFileUsingWindowsExplorer(lastMovedFilePath);
                }
            }
            catch (Exception ex)
            {
                // Any other exception ends the whole batch, including items not yet reached, and
                // shows the generic error.
                logger.LogWarn("Move failed: ", ex);
                dialogService.ShowGenericError();
            }
        }

        private FileOperationFlags GetMoveFileOperationFlagsForOS()
        {
            var version = Environment.OSVersion.Version;
            // Windows 8 reports version 6.2. For example, 6.1 gets the older flag, while 6.2 and
            // 10.0 get the newer one.
            bool isOSAtLeastWin8 = version.Major > 6 || (version.Major == 6 && version.Minor >= 2);

            return isOSAtLeastWin8 ? DefaultMoveFileOperationFlags : DefaultMoveFileOperationFlagsWin7;
        }

        private void OpenFileUsingWindowsExplorer(string path)
        {
            // /select opens the parent folder with the item highlighted. The quotes keep a path
            // containing spaces as one argument.
            string arguments = "/select, \"" + path + "\"";

            var startInfo = new ProcessStartInfo
            {
                FileName = "explorer.exe",
                Arguments = arguments,
                UseShellExecute = true
            };
            Process.Start(startInfo);
        }

        private async Task ExecuteOpenInWeb(string fullPath)
        {
            string url;

            try
            {
                // Throws FileNotSyncedException when the path has no synced node; the outer catch
                // below turns that into the not-synced dialog.
                PrepareAndCheckNodeData(fullPath, out var currentSyncUser, out string relativePath, out var node);

                try
                {
                    var urlString = await urlBuilder.BuildViewInWebUrl(currentSyncUser.User.Account,
                        currentSyncUser.User.Token,
                        node.Cloud.Key, CancellationToken.None);

                    url = urlString;

                    // Launching the associated application for the URL runs off the UI thread.
                    await Task.Run(() =>
                    {
                        processStarter.OpenFileUsingAssociatedApplication(url);
                    });
                }
                catch
                {
                    // Any failure while building or opening the URL, cancellation included, ends
                    // here. It shows a toast naming the relative path instead of a dialog, and
                    // clicking the toast brings the main window forward.
                    string message = null;

                    if (node.IsDirectory)
                    {
                        message = string.Format(DriveStrings.OSS_OpenFolderInWebFailed, relativePath);
                    }
                    else
                    {
                        message = string.Format(DriveStrings.OSS_OpenFileInWebFailed, relativePath);
                    }

                    toastNotificationsService.ShowToastNotification(message, NotificationOnActivated);
                    return;
                }
            }
            catch (FileNotSyncedException ex)
            {
                ShowNotSyncedNodeError(fullPath);
                logger.LogWarn("Open in web failed: ", ex);
            }
            catch (Exception ex)
            {
                // Failures before a node is found, such as a missing SyncUser, show the file
                // message with the full path even when the path is a folder.
                ShowErrorForPath(DriveStrings.OSS_OpenFileInWebFailed, fullPath);
                logger.LogWarn("Open in web failed: ", ex);
            }
        }

        private void ShowErrorForPath(string error, string fullPath)
        {
            var message = string.Format(error, fullPath);
            var title = QuareFen.Localization.Resources.SharedStrings.ErrorTitle;
            
            dialogService.ShowErrorMessage(message, title);
        }

        private void ShowNotSyncedNodeError(string fullPath)
        {
            var message = string.Format(DriveStrings.OSS_FileNotSyncedError, fullPath);
            var title = QuareFen.Localization.Resources.SharedStrings.ErrorTitle;

            dialogService.ShowErrorMessage(message, title);
        }

        private void PrepareAndCheckNodeData(string fullPath, out ISyncUser currentSyncUser, out string relativePath, out SyncedNode node)
        {
            // SyncUser is read once, so the returned user and the relative path come from the same
            // object even if the property is changed meanwhile.
            currentSyncUser = SyncUser;
            if (currentSyncUser == null)
                throw new InvalidOperationException("SyncUser is not initialized");

            relativePath = currentSyncUser.GetRelativePath(fullPath);

            // The node is looked up by the path relative to the user's root, not by the full path.
            node = syncedNodeRepository.GetNodeByRelativeLocalPath(relativePath);
            if (node == null)
                throw new FileNotSyncedException("File is not synced");
        }


        private void NotificationOnActivated()
        {
            uiDispatcher.InvokeAsync(() =>
            {
                mainWindowService.Activate();
            });
        }

        private bool PathIsInsideFolder(string path, string folder)
        {
            // Example: the folder "C:\Sync\" trims to "C:\Sync". Then "c:\sync" and
            // "C:\Sync\a.txt" match, but "C:\SyncOld\a.txt" does not, because a separator must
            // follow the root.
            var root = folder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return path.Equals(root, StringComparison.OrdinalIgnoreCase)
                || path.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        private void ExecuteVersionHistory(string fullPath)
        {
            try
            {
                PrepareAndCheckNodeData(fullPath, out var currentSyncUser, out string relativePath, out var node);

                var dialogParameters =
                    new ManageVersionHistoryParameters(currentSyncUser, node.Cloud.Key, fullPath);

                // Only the request is published here; the history is shown by whichever subscriber
                // handles this event.
                messenger.Publish(new ShowVersionHistoryRequestedEvent(dialogParameters));
            }
            catch (FileNotSyncedException ex)
            {
                logger.LogWarn("Version history failed: ", ex);
                ShowNotSyncedNodeError(fullPath);
            }
            catch (Exception ex)
            {
                logger.LogWarn("Version history failed: ", ex);
                ShowErrorForPath(DriveStrings.OSS_ShowVersionHistoryFailed, fullPath);
            }
        }

        private void ExecuteShareLink(string fullPath)
        {
            try
            {
                PrepareAndCheckNodeData(fullPath, out var currentSyncUser, out string _, out var node);

                // The file is identified by account plus cloud key; the event also carries the
                // user's token.
                var fileId = new FileId()
                {
                    Account = currentSyncUser.User.Account,
                    Key = node.Cloud.Key
                };

                var request = new ShareFileRequestEvent(currentSyncUser.User.Account, currentSyncUser.User.Token,
                    fileId);

                messenger.Publish(request);
            }
            catch (FileNotSyncedException ex)
            {
                logger.LogWarn("Share link failed: ", ex);
                ShowNotSyncedNodeError(fullPath);
            }
            catch (Exception ex)
            {
                logger.LogWarn("Share link failed: ", ex);
                ShowErrorForPath(DriveStrings.OSS_ShareLinkFailed, fullPath);
            }
        }
    }
}
