/*
 * Backs a standalone dialog for saving into TelreZo. On open it requests the TelreZo profile. It
 * then shows either a local folder browser rooted at the profile's SyncRoot or, if the lookup
 * fails, a cloud browser. Either browser closes the dialog as soon as its save starts. Both are
 * first set to the open document's name, type and, where reachable, its location. Closing cancels
 * a lookup still pending and disposes the cloud browser held through its Owned wrapper.
 */
using Prism.Commands;
using MiraLor.Cloud;
using MiraLor.FileSystemInteractions;
using MiraLor.FileSystemInteractions.XmlSerialization;
using MiraLor.ViewModels;
using QuareFen.Core.Contracts;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;

using System;
using System.Linq;
using System.Threading;
using System.Windows.Input;

namespace MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels
{
    public class SaveToTelreZoDialogViewModel : DialogAware
    {
        /// <summary>
        /// OnDialogClosed cancels and disposes this source; its token is passed to the pending
        /// profile lookup.
        /// </summary>
        private readonly CancellationTokenSource closeCts = new();

        /// <summary>
        /// The Owned wrapper lets this class dispose the cloud browser. The local factory returns a
        /// bare instance that this class never disposes.
        /// </summary>
        private readonly Func<Owned<SaveAsCloudViewModel>> createSaveAsCloud;
        private readonly Func<string, SaveAsLocalViewModel> createSaveAsLocal;
        private readonly ITelreZoIntegration telreZoIntegration;
        private readonly ILogger logger;

        private Owned<SaveAsCloudViewModel> ownedSaveAsCloud;

        private ISaveAsViewModel saveAs;

        public SaveToTelreZoDialogViewModel(
            Func<Owned<SaveAsCloudViewModel>> createSaveAsCloud,
            Func<string, SaveAsLocalViewModel> createSaveAsLocal,
            ITelreZoIntegration telreZoIntegration,
            ILogger logger)
        {
            this.createSaveAsCloud = createSaveAsCloud;
            this.createSaveAsLocal = createSaveAsLocal;
            this.telreZoIntegration = telreZoIntegration;
            this.logger = logger;

            CancelCommand = new DelegateCommand(CloseDialog);
        }

        public ISaveAsViewModel SaveAs
        {
            get => saveAs;
            // It also notifies IsLocalSave, whose value is derived from SaveAs.
            private set
            {
                SetProperty(ref saveAs, value);
                RaisePropertyChanged(nameof(IsLocalSave));
            }
        }

        public bool IsLocalSave => SaveAs is SaveAsLocalViewModel;

        public ICommand CancelCommand { get; }

        /// <summary>
        /// The method is async void, so any failure, from the lookup or from building a browser, is
        /// logged and SaveAs stays null.
        /// </summary>
        public override async void OnDialogOpened(IDialogParameters parameters)
        {
            try
            {
                Result<ProfileResponce> telrezoProfile = await telreZoIntegration.TryGetTelreZoProfile(closeCts.Token);
                SaveAs = telrezoProfile.IsSuccess
                    ? CreateLocalSave(telrezoProfile.Response.SyncRoot)
                    : CreateCloudSave();
            }
            catch (Exception ex)
            {
                logger.LogError("Failed to prepare the save browser", ex);
            }
        }

        public override void OnDialogClosed()
        {
            closeCts.Cancel();
            closeCts.Dispose();
            ownedSaveAsCloud?.Dispose();
        }

        private ISaveAsViewModel CreateLocalSave(string syncRoot)
        {
            SaveAsLocalViewModel target = createSaveAsLocal.Invoke(syncRoot);
            // Any save start closes the dialog.
            target.SaveStarted += (sender, e) => CloseDialog();

            if (TryGetOpenedFile(out FileEntry existingEntry))
            {
                SelectCurrentFileNameAndType(target, existingEntry);

                // This uses the same prefix rule as the Save As page: the trimmed root plus one
                // separator, compared ignoring case. So C:\Sync\a.docx is inside root C:\Sync, but
                // C:\SyncOld\a.docx is not.
                bool hasPath = existingEntry.FileKey is LocalFileKey local
                    && local.FilePath.StartsWith(target.Root.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);

                if (hasPath)
                {
                    target.Refresh(existingEntry.FilePath);
                }
                else
                {
                    target.Refresh();
                }
            }
            else
            {
                target.Refresh();
            }

            return target;
        }

        private ISaveAsViewModel CreateCloudSave()
        {
            // The wrapper is stored so OnDialogClosed can dispose it.
            ownedSaveAsCloud = createSaveAsCloud.Invoke();
            SaveAsCloudViewModel target = ownedSaveAsCloud.Value;
            target.SaveStarted += (sender, e) => CloseDialog();

            if (TryGetOpenedFile(out FileEntry existingEntry))
            {
                SelectCurrentFileNameAndType(target, existingEntry);
                // Only a cloud file key gives a starting location; a local file opens the cloud
                // browser at its default.
                if (existingEntry.FileKey is CloudFileKey cloud)
                {
                    target.Refresh(new FileId(cloud.FileId.Account, cloud.FileId.FileKey));
                }
                else
                {
                    target.Refresh();
                }
            }
            else
            {
                target.Refresh();
            }

            return target;
        }

        private void CloseDialog()
        {
            RaiseRequestClose(null);
        }

        /// <summary>
        /// The type is matched by the file's own extension only, with no save-extension key;
        /// notes.txt picks the type listing .txt. With no match the first type is used, so
        /// FileTypes must not be empty.
        /// </summary>
        private void SelectCurrentFileNameAndType(ISaveAsViewModel target, FileEntry openedFile)
        {
            target.FileName = openedFile.FileName;

            string fileExtension = System.IO.Path.GetExtension(openedFile.FileName);
            FileType matchingFileType = target.FileTypes.FirstOrDefault(x => x.ContainsFileExtension(fileExtension, StringComparer.OrdinalIgnoreCase));
            target.SelectedFileType = matchingFileType ?? target.FileTypes[0];
        }

        /// <summary>
        /// A pattern match rather than a cast: it returns false when the DataContext is another
        /// type, no document is open or the document has no current file.
        /// </summary>
        private static bool TryGetOpenedFile(out FileEntry fileEntry)
        {
            if (EldaNix.CurrentMSApp.MainWindow.DataContext is OfficeWindowViewModel viewModel
                && viewModel.Document?.CurrentFile is not null)
            {
                fileEntry = viewModel.Document.CurrentFile;
                return true;
            }

            fileEntry = null;
            return false;
        }
    }
}
