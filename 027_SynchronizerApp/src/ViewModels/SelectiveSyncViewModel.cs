/*
 * Drives the selective sync dialog. It first builds a tree of directory view models from the
 * stored cloud directories and saved selections, then asks the service to refresh the directories
 * from the server while service events patch the tree in place. A dictionary keyed by directory
 * key indexes every node and must stay in step with the tree: the event handlers look nodes up in
 * it, and Save uses it to find saved keys whose directories are gone. Save walks the tree for
 * dirty nodes and passes the selections and deletions to the service. Cancel and failed updates
 * close the dialog with a false result. As IRefreshChecked, it recomputes the select-all state
 * whenever a root's check state changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using OfficeSuite.BrivoVia.Exceptions;
using Prism.Commands;
using Synchronizer.Core.EventArguments;
using Synchronizer.Core.SelectiveSync;
using Synchronizer.Drive;
using Synchronizer.Localization.Resources;
using Synchronizer.Storage.Data;
using SynchronizerApp.Dialogs.DialogParameters;
using SynchronizerApp.Dialogs.DialogResults;
using SynchronizerApp.DialogServices;
using SynchronizerApp.Web;

namespace SynchronizerApp.ViewModels
{
    public class SelectiveSyncViewModel : DialogAware, IRefreshChecked
    {
        private readonly ISelectiveSyncService selectiveSyncService;
        private readonly CancellationTokenSource cancellationTokenSource;
        private readonly IDialogService dialogService;
        private readonly ILogger logger;
        private readonly AppRunner appRunner;
        /// <summary>
        /// Holds every node in the tree by key. LoadViewModel and the new-directory handler fill
        /// it, and a deletion removes a whole subtree from it.
        /// </summary>
        private Dictionary<string, SelectiveSyncDirViewModel> allViewModels;
        /// <summary>
        /// Snapshot of the saved selections taken when the tree is built; Save compares its keys
        /// against the lookup.
        /// </summary>
        private List<SelectiveSyncDirectory> selectiveSyncDirs;
        private MSUser user;
        private bool isAllLoaded;
        private bool isRootLoaded;

        public SelectiveSyncViewModel(ISelectiveSyncService selectiveSyncService, IDialogService dialogService, AppRunner appRunner, ILogger logger)
        {
            this.selectiveSyncService = selectiveSyncService;
            this.dialogService = dialogService;
            this.appRunner = appRunner;
            this.logger = logger;
            RootDirectories = new ObservableCollection<SelectiveSyncDirViewModel>();
            allViewModels = new Dictionary<string, SelectiveSyncDirViewModel>();
            CancelCommand = new DelegateCommand(Cancel);
            // Saving stays disabled until the server reports the top-level listing as up to date.
            // ObservesProperty re-evaluates the command whenever IsRootLoaded changes.
            SaveCommand = new DelegateCommand(Save, () => IsRootLoaded).ObservesProperty(() => IsRootLoaded);
            OpenWebCommand = new DelegateCommand(OpenWeb);
            cancellationTokenSource = new CancellationTokenSource();
        }

        public ObservableCollection<SelectiveSyncDirViewModel> RootDirectories { get; }

        public ICommand OpenWebCommand { get; }

        public ICommand SaveCommand { get; }

        public ICommand CancelCommand { get; }

        public bool IsAllLoaded
        {
            get => isAllLoaded;
            set => SetProperty(ref isAllLoaded, value);
        }

        public bool IsRootLoaded
        {
            get => isRootLoaded;
            set
            {
                SetProperty(ref isRootLoaded, value);
                // IsEmpty depends on this flag, so its binding must be notified too.
                RaisePropertyChanged(nameof(IsEmpty));
            }
        }

        public bool? IsSelectAll
        {
            get
            {
                // Null means mixed: either some root is indeterminate or the roots disagree.
                // Example: roots true, true give true; roots true, false give null; no roots give
                // false.
                bool? state = null;
                foreach (SelectiveSyncDirViewModel rootDir in RootDirectories)
                {
                    bool? rootDirState = rootDir.IsChecked;
                    if (rootDirState == null)
                    {
                        return null;
                    }
                    if (rootDir.IsChecked == true)
                    {
                        if (state == false)
                        {
                            return null;
                        }
                        state = true;
                    }
                    if (rootDir.IsChecked != true)
                    {
                        if (state == true)
                        {
                            return null;
                        }
                        state = false;
                    }
                }
                return state ?? false;
            }
            set
            {
                // The assigned value is ignored. A fully checked tree is cleared, and a false or
                // mixed one is fully selected.
                bool state = IsSelectAll == true;
                foreach (SelectiveSyncDirViewModel rootDir in RootDirectories)
                {
                    rootDir.IsSelected = !state;
                }
            }
        }

        /// <summary>
        /// Requires the root to be loaded, so the empty state does not show while the listing is
        /// still arriving.
        /// </summary>
        public bool IsEmpty => IsRootLoaded && RootDirectories.Count == 0;

        public void Refresh()
        {
            RaisePropertyChanged(nameof(IsSelectAll));
        }

        public override async void OnDialogOpened(IDialogParameters parameters)
        {
            SelectiveSyncDialogParameters p = parameters as SelectiveSyncDialogParameters;
            // The user must be stored before RefreshTree, because it is passed on to the service.
            user = p.User;
            var cloudDirectories = selectiveSyncService.GetCloudDirectories();
            var selectiveSyncDirectories = selectiveSyncService.GetSelectiveSyncDirectories();
            // Stored data is shown at once, and the server refresh then patches the tree through
            // events.
            InitTree(cloudDirectories, selectiveSyncDirectories);
            await RefreshTree();
        }

        private async Task RefreshTree()
        {
            // Handlers are attached only while the update runs and are removed in finally, so
            // later service events no longer touch this dialog.
            selectiveSyncService.CloudDirectoryDeleted += SelectiveSyncService_CloudDirectoryDeleted;
            selectiveSyncService.CloudDirectoryNew += SelectiveSyncService_CloudDirectoryNew;
            selectiveSyncService.CloudDirectoryRenamed += SelectiveSyncService_CloudDirectoryRenamed;
            selectiveSyncService.CloudDirectorySizeChanged += SelectiveSyncService_CloudDirectorySizeChanged;
            selectiveSyncService.CloudDirectoryUpToDate += SelectiveSyncService_CloudDirectoryUpToDate;
            try
            {
                await UpdateCloudDirectories();
                // UpdateCloudDirectories handles its own exceptions, so this line is reached after
                // a failure as well as after success.
                IsAllLoaded = true;
            }
            finally
            {
                selectiveSyncService.CloudDirectoryDeleted -= SelectiveSyncService_CloudDirectoryDeleted;
                selectiveSyncService.CloudDirectoryNew -= SelectiveSyncService_CloudDirectoryNew;
                selectiveSyncService.CloudDirectoryRenamed -= SelectiveSyncService_CloudDirectoryRenamed;
                selectiveSyncService.CloudDirectorySizeChanged -= SelectiveSyncService_CloudDirectorySizeChanged;
                selectiveSyncService.CloudDirectoryUpToDate -= SelectiveSyncService_CloudDirectoryUpToDate;
            }
        }

        private void InitTree(IEnumerable<CloudDirectory> cloudDirectories, IEnumerable<SelectiveSyncDirectory> selectiveSyncDirectories)
        {
            RootDirectories.Clear();
            // Null inputs leave an empty tree. Only directories without a parent key start a
            // branch; the rest are reached through recursion in LoadViewModel.
            selectiveSyncDirs = new List<SelectiveSyncDirectory>();
            if (selectiveSyncDirectories != null)
            {
                selectiveSyncDirs.AddRange(selectiveSyncDirectories);
            }

            if (cloudDirectories != null)
            {
                foreach (CloudDirectory dir in cloudDirectories.Where(x => x.ParentKey == null))
                {
                    var dirVM = LoadViewModel(dir, cloudDirectories, null);
                    RootDirectories.Add(dirVM);
                }
            }
        }

        private void Cancel()
        {
            // The token is also passed to the web-open call, so that call sees the cancellation
            // before the dialog closes with a false result.
            cancellationTokenSource.Cancel();
            RaiseRequestClose(new SelectiveSyncDialogResult(false));
        }


        private void Save()
        {
            cancellationTokenSource.Cancel();
            // Dirty nodes are gathered across the whole tree in depth-first order.
            List<SelectiveSyncDirViewModel> viewModelsToSave = new List<SelectiveSyncDirViewModel>();
            foreach (SelectiveSyncDirViewModel dir in RootDirectories)
            {
                AddToSave(dir, viewModelsToSave);
            }

            List<string> savedDirsThatHaveBeenDeleted = new List<string>();
            foreach (var selectiveSyncDir in selectiveSyncDirs)
            {
                // A saved key that is no longer in the lookup belongs to a directory that is not
                // in the tree, so its record is sent for deletion.
                if (allViewModels.ContainsKey(selectiveSyncDir.Key) == false)
                {
                    savedDirsThatHaveBeenDeleted.Add(selectiveSyncDir.Key);
                }
            }

            // The service is called only when there is something to store or remove.
            if (viewModelsToSave.Any() || savedDirsThatHaveBeenDeleted.Any())
            {
                SaveViewModels(viewModelsToSave, savedDirsThatHaveBeenDeleted);
            }

            // The dialog result is true only when a selection was changed.
            SelectiveSyncDialogResult result = new SelectiveSyncDialogResult(viewModelsToSave.Any());
            RaiseRequestClose(result);
        }

        private void AddToSave(SelectiveSyncDirViewModel dir, List<SelectiveSyncDirViewModel> viewModelsToSave)
        {
            if (dir.IsDirty())
            {
                viewModelsToSave.Add(dir);
            }
            foreach (var childDir in dir.Children)
            {
                AddToSave(childDir, viewModelsToSave);
            }
        }

        private void SaveViewModels(List<SelectiveSyncDirViewModel> viewModelsToSave, IEnumerable<string> deletedDirs)
        {
            Dictionary<string, bool> keyIsSelected = new Dictionary<string, bool>();
            List<string> deletedKeys = new List<string>(deletedDirs);
            foreach (var viewModel in viewModelsToSave)
            {
                // An unselected node under an unselected parent is covered by the parent's record,
                // so its own saved record is deleted instead of stored. Example: with the parent
                // off and the child saved as false, the child's key goes to the deletions, whereas
                // a child turned off under a selected parent is stored as false.
                if (viewModel.IsSelected == false && viewModel.Parent?.IsSelected == false && viewModel.SavedSelectedState != null)
                {
                    deletedKeys.Add(viewModel.Key);
                }
                else
                {
                    keyIsSelected[viewModel.Key] = viewModel.IsSelected;
                }
            }
            selectiveSyncService.SaveSelectiveSyncDirectories(keyIsSelected, deletedKeys);
        }

        private async Task UpdateCloudDirectories()
        {
            try
            {
                await selectiveSyncService.UpdateCloudDirectories(user);
            }
            catch (ServerCodeErrorException se)
            {
                // A server error is logged and reported, and then the dialog closes.
                logger.LogWarn("Server error while updating cloud directories", se);
                dialogService.ShowGenericError();
                Cancel();
            }
            catch (ServerUnavailableException)
            {
                // On a lost connection the user can retry, which reruns this method with the same
                // handling, or cancel, which closes the dialog.
                MiraLor.GaldeTixResult mbResult = dialogService.ShowMessage(DriveStrings.OSS_InternetConnectionError, LocalizationMessages.MessageTitle, MiraLor.GaldeTixButton.RetryCancel, MiraLor.GaldeTixImage.Error);
                if (mbResult == MiraLor.GaldeTixResult.Cancel)
                {
                    Cancel();
                }
                if (mbResult == MiraLor.GaldeTixResult.Retry)
                {
                    await UpdateCloudDirectories();
                }

            }
            catch (OperationCanceledException)
            {
                Cancel();
            }
            catch
            {
                // Any other failure shows a generic error and closes the dialog.
                dialogService.ShowGenericError();
                Cancel();
            }
        }

        private void SelectiveSyncService_CloudDirectoryUpToDate(object sender, CloudDirectoryUpToDateArgs e)
        {
            // A null key reports the top-level listing, which enables Save through IsRootLoaded.
            if (e.Key == null)
            {
                IsRootLoaded = true;
            }
            else
            if (allViewModels.TryGetValue(e.Key, out SelectiveSyncDirViewModel viewModel))
            {
                viewModel.IsLoaded = true;
                viewModel.WriteOpTimestamp = e.WriteOperationTimestamp;
            }
        }

        private void SelectiveSyncService_CloudDirectorySizeChanged(object sender, CloudDirectorySizeChangedArgs e)
        {
            // Events for unknown keys are ignored, and the Size setter sends the new total up to
            // the root.
            if (allViewModels.TryGetValue(e.Key, out SelectiveSyncDirViewModel viewModel))
            {
                viewModel.Size = e.Size;
            }
        }

        private void SelectiveSyncService_CloudDirectoryRenamed(object sender, CloudDirectoryRenamedArgs e)
        {
            if (allViewModels.TryGetValue(e.Key, out SelectiveSyncDirViewModel viewModel))
            {
                viewModel.Name = e.Name;
            }
        }

        private void SelectiveSyncService_CloudDirectoryNew(object sender, CloudDirectoryNewArgs e)
        {
            // New directories start selected with no saved state. A child whose parent key is
            // unknown is dropped, and an existing key is replaced in the lookup.
            if (e.ParentKey == null)
            {
                SelectiveSyncDirViewModel dirViewModel = new SelectiveSyncDirViewModel(this, e.Name, e.Key, e.Size, null, null, e.WriteOpTimestamp);
                RootDirectories.Add(dirViewModel);
                allViewModels[dirViewModel.Key] = dirViewModel;
            }
            else
            if (allViewModels.TryGetValue(e.ParentKey, out SelectiveSyncDirViewModel parentViewModel))
            {
                SelectiveSyncDirViewModel dirViewModel = new SelectiveSyncDirViewModel(this, e.Name, e.Key, e.Size, parentViewModel, null, e.WriteOpTimestamp);
                parentViewModel.Children.Add(dirViewModel);
                allViewModels[dirViewModel.Key] = dirViewModel;
            }
            // A new directory can change the select-all state.
            Refresh();
        }

        private void SelectiveSyncService_CloudDirectoryDeleted(object sender, CloudDirectoryDeletedArgs e)
        {
            if (allViewModels.TryGetValue(e.Key, out SelectiveSyncDirViewModel viewModel))
            {
                if (viewModel.Parent != null)
                {
                    // Removing the node from its parent's children raises the collection change,
                    // which updates the total sizes of the ancestors.
                    viewModel.Parent.Children.Remove(viewModel);
                }
                else
                {
                    RootDirectories.Remove(viewModel);
                }
                // The deleted key and the keys of all its descendants leave the lookup.
                RemoveFromLookup(viewModel);
                Refresh();
            }
        }

        private void RemoveFromLookup(SelectiveSyncDirViewModel viewModel)
        {
            allViewModels.Remove(viewModel.Key);
            foreach (var childDir in viewModel.Children)
            {
                RemoveFromLookup(childDir);
            }
        }

        private SelectiveSyncDirViewModel LoadViewModel(CloudDirectory dir, IEnumerable<CloudDirectory> cloudDirectories, SelectiveSyncDirViewModel parentViewModel)
        {
            // Selection comes from the saved record, or else from the parent's selection, or else
            // defaults to true for a root without a record.
            var selectiveSyncDir = selectiveSyncDirs.FirstOrDefault(x => x.Key == dir.Key);
            bool? isSelected = selectiveSyncDir?.IsSelected;
            if (isSelected == null)
            {
                isSelected = parentViewModel?.IsSelected;
            }
            // The resolved value, not only the stored one, becomes the saved state. A child
            // without a record therefore counts as saved with its parent's selection, and only a
            // root without a record gets null. Example: if the parent is saved as false and the
            // child has no record, the child starts unselected with a saved state of false.
            SelectiveSyncDirViewModel dirViewModel = new SelectiveSyncDirViewModel(this, dir.Name, dir.Key, dir.Size, parentViewModel, isSelected, dir.WriteOperationTimestamp, isSelected ?? true);

            allViewModels[dirViewModel.Key] = dirViewModel;
            // Children are found by scanning all directories for a matching parent key, and each
            // one is added only after its own subtree is built.
            foreach (CloudDirectory childDir in cloudDirectories.Where(x => x.ParentKey == dir.Key))
            {
                SelectiveSyncDirViewModel childDirViewModel = LoadViewModel(childDir, cloudDirectories, dirViewModel);
                dirViewModel.Children.Add(childDirViewModel);
            }

            return dirViewModel;
        }

        private async void OpenWeb()
        {
            // Save and Cancel both cancel this token, so a request still running when the dialog
            // closes sees the cancellation.
            await appRunner.OpenWebDriveUrl(cancellationTokenSource.Token);
        }
    }
}
