/*
 * Dialog variant of the recent-folders save list: picking a folder does not save the document but
 * hands a target path back to the dialog owner. Save hides the dialog through DialogHiddenEvent
 * and runs SaveAsFileSelector from that folder with the forced file name. Unless the extension is
 * CommonSaveExtension, it also applies a forced filter. It then closes the dialog with the chosen
 * path, or with null on cancel.
 */
using Prism.Events;
using MiraLor.PubSubEvents;
using System.IO;
using MiraLor.DialogServices.Results;
using MiraLor.FileDialogs;
using MiraLor.RecentFiles.RecentFileStorages.LocalStorage;
using MiraLor.Utils.Analytics;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Localization.Resources;
using System;
using System.Windows;

namespace MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels
{
    class SaveInRecentFoldersDialogViewModel : SaveInRecentFoldersViewModel
    {
        readonly IEventAggregator messenger;
        private readonly string forcedFileName;
        private readonly ISaveExtension saveExtension;
        private readonly Action<IDialogResult> closeDialog;

        public SaveInRecentFoldersDialogViewModel(
            IEventAggregator messenger,
            string forcedFileName,
            ISaveExtension saveExtension,
            FileDialogStore lastUsedFileStore,
            IGA4Analytics analytics,
            Action<IDialogResult> closeDialog,
            IRecentFoldersStorage recentFoldersStorage) : base(lastUsedFileStore, null, analytics, recentFoldersStorage)
        {
            this.messenger = messenger;
            this.forcedFileName = forcedFileName;
            this.saveExtension = saveExtension;
            this.closeDialog = closeDialog;
        }

        protected override void Save(object obj)
        {
            // The result stays null when the selector is cancelled, so closeDialog receives null.
            IDialogResult result = null;
            if (obj is RecentFolderViewModel folder)
            {
                if (Directory.Exists(folder.Path))
                {
                    messenger.GetEvent<DialogHiddenEvent>().Publish();

                    var saveAsSelector = new SaveAsFileSelector(lastUsedFileStore);

                    saveAsSelector.ForcedFileName = forcedFileName;

                    // CommonSaveExtension leaves the filter open; any other extension limits the
                    // selector to its own extension key.
                    if (!(saveExtension is CommonSaveExtension))
                    {
                        saveAsSelector.ForcedFilter.Add(saveExtension.Extension);
                    }

                    if (saveAsSelector.TryGetFileName(
                        folder.Path,
                        string.Empty,
                        out string filePath,
                        out string fileName,
                        out string fileTypeExtension))
                    {
                        result = new SaveAsLocalFileDialogResult(
                            filePath,
                            fileName,
                            fileTypeExtension);
                    }

                    // The dialog closes whether or not a path was chosen.
                    closeDialog.Invoke(result);

                    return;
                }

                // A folder that no longer exists is reported, removed from storage and the list
                // rebuilt through Activate. The dialog stays open so another folder can be picked.
                GaldeTix.Show(
                    SharedStrings.RecentFolderIsMissingMessage,
                    SharedStrings.RecentFolderIsMissingTitle,
                    GaldeTixButton.OK,
                    GaldeTixImage.Information);

                recentFoldersStorage.RemoveFolder(folder.Path);

                Activate();
            }
        }
    }
}
