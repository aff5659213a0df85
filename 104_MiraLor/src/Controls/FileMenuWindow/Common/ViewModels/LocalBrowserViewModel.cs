/*
 * Keeps a breadcrumb trail of local folders under a fixed Root and lists the current folder's
 * subfolders and files in a sortable, filterable collection view. Loads replace the list contents
 * and run between BeginOperation and EndOperation so each gets its own cancellation token.
 * Selecting a folder or a breadcrumb loads that folder first and then changes the trail. A failed
 * reload of the last breadcrumb falls back to Root. Derived classes decide what selecting a file
 * does and may set a filter. The commands also cover creating, deleting, renaming and sharing
 * entries.
 */
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Localization.Resources;
using QuareFen.Logging;
using QuareFen.BrivoVia;
using MiraLor.Cloud;
using MiraLor.Controls.FileMenuWindow.Common.ViewModels.Navigation;
using MiraLor.Controls.FileMenuWindow.Open;
using MiraLor.Controls.FileMenuWindow.Open.Comparers;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.DialogServices.Results;
using MiraLor.OfficeSuiteUrl;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;

namespace MiraLor.Controls.FileMenuWindow.Common.ViewModels;

/// <summary>
/// Base class for Local browser view models
/// </summary>
public abstract class LocalBrowserViewModel : BrowserViewModelBase
{
    /// <summary>
    /// Holds the same integration object that is passed to the base constructor; Share uses it to
    /// map a local path to a synced file.
    /// </summary>
    protected readonly ITelreZoIntegration telreZoService;
    private readonly IBrivoViaService brivoVia;

    /// <summary>
    /// False from the start of each folder load until that load completes; together with Syncing it
    /// gates NewFolderCommand.
    /// </summary>
    private bool loadedSuccessfully;

    /// <summary>
    /// Backing list for the current folder; directories are added before files, and the display
    /// order comes from fileInfosView's CustomSort.
    /// </summary>
    private ObservableCollection<LocalFileInfoViewModel> fileInfos;
    /// <summary>
    /// Breadcrumb trail: when built by LoadRootAsync or GetNavigatedItems the first entry is the
    /// root item, and the last entry is the folder whose contents are listed.
    /// </summary>
    private ObservableCollection<LocalNavigatedItemViewModel> navigatedItems;

    private ListCollectionView fileInfosView;
    private ComparerSwitcher comparerSwitcher;
    public LocalBrowserViewModel(string root, IOfficeSuiteUrlBuilder urlBuilder, CommonDialogService dialogService, IBrivoViaService brivoVia, ITelreZoIntegration telreZoIntegration, ITelreZoLocations telreZoLocations)
        : base(urlBuilder, dialogService, telreZoIntegration, telreZoLocations, brivoVia)
    {
        telreZoService = telreZoIntegration;
        Root = root;

        this.brivoVia = brivoVia;

        fileInfos = new ObservableCollection<LocalFileInfoViewModel>();
        fileInfosView = new ListCollectionView(fileInfos);

        // Each descending comparer wraps its ascending one, so name and date order each come from
        // a single comparer.
        var fileInfoNameAscendingComparer = new FileInfoNameAscendingComparer();
        var fileInfoNameDescendingComparer = new ReverseComparer(fileInfoNameAscendingComparer);

        var fileInfoDateModifiedAscendingComparer = new FileInfoDateModifiedAscendingComparer();
        var fileInfoDateModifiedDescendingComparer = new ReverseComparer(fileInfoDateModifiedAscendingComparer);

        comparerSwitcher = new ComparerSwitcher(fileInfoNameAscendingComparer,
                                                fileInfoNameDescendingComparer,
                                                fileInfoDateModifiedAscendingComparer,
                                                fileInfoDateModifiedDescendingComparer);

        // Sorting by name is active before any command runs.
        fileInfosView.CustomSort = comparerSwitcher.SwitchToSortByNameComparer();
        navigatedItems = new ObservableCollection<LocalNavigatedItemViewModel>();

        SelectFileInfoCommand = new DelegateCommand<LocalFileInfoViewModel>(SelectFileInfoAsync);
        SelectFileInfoViaKeyboardCommand = new DelegateCommand<EventToCommandArgs>(SelectFileInfoViaKeyboard);
        SortByNameCommand = new DelegateCommand(SortByName);
        SortByDateCommand = new DelegateCommand(SortByDate);
        NavigateCommand = new DelegateCommand(Navigate);
        DeleteFileOrFolderCommand = new DelegateCommand<LocalFileInfoViewModel>(DeleteFileOrFolder);
        RenameFileOrFolderCommand = new DelegateCommand<LocalFileInfoViewModel>(RenameFileOrFolder);
        // The two ObservesProperty calls re-query CanExcecuteCreateNewFolder whenever Syncing or
        // LoadedSuccessfully raises a change.
        NewFolderCommand = new Prism.Commands.DelegateCommand(
            CreateNewFolder,
            CanExcecuteCreateNewFolder)
            .ObservesProperty(() => Syncing)
            .ObservesProperty(() => LoadedSuccessfully);

        LoadFileInfosCommand = new Prism.Commands.DelegateCommand(LoadFileInfos);
        ShareFileCommand = new DelegateCommand<LocalFileInfoViewModel>(Share, CanExecuteShare);
    }

    public string Root { get; }
    public ICollectionView FileInfos => fileInfosView;

    public bool LoadedSuccessfully
    {
        get => loadedSuccessfully;
        set => SetProperty(ref loadedSuccessfully, value);
    }

    /// <summary>
    /// Counts the backing list, not the filtered view, so items hidden by Filter still count as
    /// content; callers raise the change notification by hand after each edit.
    /// </summary>
    public bool IsCurrentFolderEmpty => fileInfos.Count == 0;

    public ObservableCollection<LocalNavigatedItemViewModel> NavigatedItems
    {
        get => navigatedItems;
        private set => SetProperty(ref navigatedItems, value);
    }


    public FilesSortType SelectedSortType => comparerSwitcher.SelectedSortType;

    /// <summary>
    /// Lets derived classes set a predicate on the view; the backing list and IsCurrentFolderEmpty
    /// are unaffected by it.
    /// </summary>
    protected Predicate<object> Filter
    {
        get => fileInfosView.Filter;
        set => fileInfosView.Filter = value;
    }

    public void Refresh()
    {
        // Skips the reload when the command reports it cannot run, instead of forcing it.
        if (LoadFileInfosCommand.CanExecute(null))
        {
            LoadFileInfosCommand.Execute(null);
        }
    }

    /// <summary>
    /// Returns the unfiltered backing list, not the sorted and filtered view.
    /// </summary>
    protected IEnumerable<FileInfoViewModel> GetFileInfos() => fileInfos;

    protected string GetCurrentRoot()
    {
        // The last breadcrumb is the current folder; an empty trail gives null, which
        // CreateNewFolder treats as an error.
        var backItem = NavigatedItems.LastOrDefault();
        if (backItem != null)
        {
            return backItem.Path;
        }

        return null;
    }

    /// <summary>
    /// Throws before any work when the path is outside Root, whatever its casing. The prefix test
    /// has no separator boundary, so a sibling such as Root plus "2" also passes it; GetNavigatedItems
    /// then throws, and the generic error is shown.
    /// </summary>
    protected async void LoadFileInfosForFile(string path)
    {
        if (!path.StartsWith(Root, StringComparison.OrdinalIgnoreCase))
        {
            throw new InvalidOperationException($"{path} does not start with: {Root}");
        }

        try
        {
            // If building the trail fails, NavigatedItems keeps its old value, and the load below
            // still runs for whatever trail is left.
            var navigatedItemsForPath = GetNavigatedItems(path);
            NavigatedItems = new ObservableCollection<LocalNavigatedItemViewModel>(navigatedItemsForPath);
        }
        catch (Exception ex)
        {
            const string Tag = nameof(LocalBrowserViewModel);
            Log.WriteRelease(Tag, $"Create navigated items for path '{path}' failed: {ex}");
            dialogService.ShowGenericError();
        }

        await LoadFileInfosCore();
    }

    private async void SelectFileInfoAsync(LocalFileInfoViewModel selectedFileInfo)
    {
        // The token from BeginOperation is passed into the load, and EndOperation in the finally
        // releases it whether the load completes, fails or is cancelled.
        var localToken = BeginOperation();
        try
        {
            try
            {
                if (selectedFileInfo.IsDirectory)
                {
                    // Loading comes before adding the breadcrumb, so a cancelled or failed load
                    // leaves the trail unchanged.
                    await LoadFilesInfosAsync(selectedFileInfo.Path, localToken.Token);

                    var name = Path.GetFileName(selectedFileInfo.Path);
                    var item = new LocalNavigatedItemViewModel(selectedFileInfo.Path, name, false);
                    NavigatedItems.Add(item);
                }
                else
                {
                    // A plain file goes to the derived class's handler; no folder load takes
                    // place.
                    SelectFileInfo(selectedFileInfo);
                }
            }
            catch (OperationCanceledException) { }
            catch (Exception ex)
            {
                const string Tag = nameof(LocalBrowserViewModel);
                Log.WriteRelease(Tag, $"Select file info failed: {ex}");
                dialogService.ShowGenericError();
            }
        }
        finally
        {
            EndOperation(localToken);
        }
    }

    protected abstract void SelectFileInfo(LocalFileInfoViewModel selectedFileInfo);

    private FileInfoViewModel GetItemByName(string name)
    {
        return fileInfos.FirstOrDefault(fi=>fi.Name == name);
    }

    private async Task LoadFilesInfosAsync(string root, CancellationToken ct)
    {
        // Lowering this flag first disables new-folder creation while the list is being rebuilt.
        LoadedSuccessfully = false;

        // The list is emptied before enumerating, so if the load throws, the view stays empty and
        // LoadedSuccessfully stays false.
        ClearFilesList();

        // Directories and files are enumerated in parallel on the thread pool, and their results
        // are merged after both finish.
        var directoriesTask = Task.Run(() =>
        {
            var directories = new List<LocalFileInfoViewModel>();
            var directoriesEnumerable = Directory.EnumerateDirectories(root);
            foreach (var dir in directoriesEnumerable)
            {
                // Cancellation is checked once per entry; an error for a single entry is swallowed
                // so that entry is skipped, but an error from enumerating root itself ends the
                // whole load.
                ct.ThrowIfCancellationRequested();
                try
                {
                    var info = new DirectoryInfo(dir);
                    var vm = Convert(info);
                    directories.Add(vm);
                }
                catch { /* ignored */ }
            }
            return directories;
        }, ct);

        var filesTask = Task.Run(() =>
        {
            var files = new List<LocalFileInfoViewModel>();
            var filesEnumerable = Directory.EnumerateFiles(root);
            foreach (var filePath in filesEnumerable)
            {
                ct.ThrowIfCancellationRequested();
                try
                {
                    var info = new FileInfo(filePath);
                    var vm = new LocalFileInfoViewModel(info.FullName,
                                                        isDirectory: false,
                                                        info.LastWriteTimeUtc,
                                                        info.Attributes.HasFlag(FileAttributes.Hidden));
                    files.Add(vm);
                }
                catch { /* ignored */ }
            }

            return files;
        }, ct);

        await Task.WhenAll(directoriesTask, filesTask);
        // Checked again here so a request that arrives after both enumerations finish still stops
        // the list from being filled.
        ct.ThrowIfCancellationRequested();

        var directories = await directoriesTask;
        // Adding happens after the awaits, back in the caller's context, not inside the background
        // tasks.
        fileInfos.AddRange(directories);

        var files = await filesTask;
        fileInfos.AddRange(files);

        LoadedSuccessfully = true;
        // Raised here because IsCurrentFolderEmpty is computed and has no setter of its own.
        RaisePropertyChanged(nameof(IsCurrentFolderEmpty));
    }

    /// <summary>
    /// Builds the directory entry from its full path, UTC last write time and Hidden attribute;
    /// CreateNewFolder reuses it for new folders.
    /// </summary>
    private LocalFileInfoViewModel Convert(DirectoryInfo info)
    {
        return new LocalFileInfoViewModel(info.FullName,
                                          isDirectory: true,
                                          info.LastWriteTimeUtc,
                                          info.Attributes.HasFlag(FileAttributes.Hidden));
    }

    private void ClearFilesList()
    {
        fileInfos.Clear();
    }

    private void SelectFileInfoViaKeyboard(EventToCommandArgs param)
    {
        // Only Enter and Space select the item; any other key, or any event that is not a
        // KeyEventArgs, is ignored.
        if (param.EventArgs is System.Windows.Input.KeyEventArgs keyEventArgs)
        {
            if (keyEventArgs.Key == System.Windows.Input.Key.Enter || keyEventArgs.Key == System.Windows.Input.Key.Space)
            {
                var fileInfo = (LocalFileInfoViewModel)param.CommandParameter;
                SelectFileInfoAsync(fileInfo);
            }
        }
    }

    private async Task NavigateTo(LocalNavigatedItemViewModel navigatedItem)
    {
        var localToken = BeginOperation();
        try
        {
            // As with folder selection, the load comes first, and the trail is cut only after it
            // succeeds.
            await LoadFilesInfosAsync(navigatedItem.Path, localToken.Token);

            RemoveAllNavigatedItemsAfter(navigatedItem);
        }
        catch (OperationCanceledException) { }
        catch (Exception ex)
        {
            const string Tag = nameof(LocalBrowserViewModel);
            Log.WriteRelease(Tag, $"Navigate to '{navigatedItem.Path}' failed: {ex}");
            dialogService.ShowGenericError();
        }
        finally
        {
            EndOperation(localToken);
        }
    }

    private void RemoveAllNavigatedItemsAfter(LocalNavigatedItemViewModel navigatedItem)
    {
        // Keeps every item up to and including the target; for example, with the trail [Root, A,
        // B, C] and target A at index 1, Take(2) keeps [Root, A]. If the target is missing,
        // IndexOf gives -1, Take(0) keeps nothing, and the trail is cleared.
        var itemToMoveToIndex = NavigatedItems.IndexOf(navigatedItem) + 1;
        List<LocalNavigatedItemViewModel> itemsToKeep = NavigatedItems.Take(itemToMoveToIndex).ToList();
        // The same collection instance is cleared and refilled, so bindings to NavigatedItems keep
        // working and see the shortened trail.
        NavigatedItems.Clear();
        foreach (var item in itemsToKeep)
        {
            NavigatedItems.Add(item);
        }
    }

    private void SortByName(object param)
    {
        // Setting CustomSort re-sorts the view; SelectedSortType is read from the switcher, so its
        // change is raised by hand.
        fileInfosView.CustomSort = comparerSwitcher.SwitchToSortByNameComparer();
        RaisePropertyChanged(nameof(SelectedSortType));
    }

    private void SortByDate(object param)
    {
        fileInfosView.CustomSort = comparerSwitcher.SwitchToSortByDateModifiedComparer();
        RaisePropertyChanged(nameof(SelectedSortType));
    }

    private async void Navigate(object param)
    {
        // Any parameter that is not a breadcrumb item is ignored.
        var backItem = param as LocalNavigatedItemViewModel;
        if (backItem != null)
        {
            await NavigateTo(backItem);
        }
    }

    private void CreateNewFolder()
    {
        // New folders are created in the folder named by the last breadcrumb.
        var currentDirectory = GetCurrentRoot();
        if (currentDirectory == null)
        {
            dialogService.ShowGenericError();
            return;
        }

        var parameters = new NewLocalFolderParameters(currentDirectory);
        dialogService.ShowCreateNewLocalFolderDialog(parameters, (res) =>
        {
            // Any other result, such as the one from a cancelled dialog, leaves the list
            // unchanged.
            if (res is NewLocalFolderResult result)
            {
                var info = new DirectoryInfo(result.NewDirectory);
                var vm = Convert(info);
                // AddNewItem followed by CommitNew puts the entry into the backing list through
                // the view, and MoveCurrentTo then makes it the current item.
                fileInfosView.AddNewItem(vm);
                fileInfosView.CommitNew();
                fileInfosView.MoveCurrentTo(vm);
                RaisePropertyChanged(nameof(IsCurrentFolderEmpty));
            }
        });
    }

    private bool CanExcecuteCreateNewFolder()
    {
        return !Syncing && LoadedSuccessfully;
    }

    private void DeleteFileOrFolder(LocalFileInfoViewModel fileInfoToDelete)
    {
        // The user must confirm with OK; any other answer leaves the file or folder alone.
        var messageBoxText = string.Format(SharedStrings.FileDeleteConfirmation, fileInfoToDelete.Name);
        var result = dialogService.ShowMessageBox(messageBoxText, (string)EldaNix.ApplicationName,
            GaldeTixButton.OKCancel, GaldeTixImage.Question);
        if (result == GaldeTixResult.OK)
        {
            try
            {
                if (fileInfoToDelete.IsDirectory)
                {
                    // Directory.Delete without the recursive flag fails on a folder that is not
                    // empty, and that failure lands in the catch below.
                    Directory.Delete(fileInfoToDelete.Path);
                }
                else
                {
                    File.Delete(fileInfoToDelete.Path);
                }

                // The entry leaves the list only after the delete succeeds on disk.
                fileInfos.Remove(fileInfoToDelete);
                RaisePropertyChanged(nameof(IsCurrentFolderEmpty));
            }
            catch
            {
                dialogService.ShowGenericError();
            }
        }
    }

    private void RenameFileOrFolder(LocalFileInfoViewModel info)
    {
        if (info.IsDirectory)
        {
            var parameters = new RenameLocalFileOrFolderParameters(info.Path);
            dialogService.ShowRenameLocalFolderDialog(parameters, (IDialogResult res) =>
            {
                if (res is RenameLocalFileOrFolderResult result)
                {
                    // The rename dialog changes the entry's Path in place; the list is not
                    // reloaded.
                    info.Path = result.NewPath;
                }
            });
        }
        else
        {
            bool isFileOpenInEditor()
            {
                bool isOpen = false;

                // Checks whether the main window's open document has exactly this path, using a
                // case-sensitive comparison; a different casing does not count as open.
                var MainWindowVM = EldaNix.Current.MainWindow.DataContext as MiraLor.ViewModels.OfficeWindowViewModel;
                if (MainWindowVM != null)
                {
                    if (MainWindowVM.Document != null &&
                        MainWindowVM.Document.CurrentFile != null)
                    {
                        if (MainWindowVM.Document.CurrentFile.FilePath == info.Path)
                        { isOpen = true; }
                    }
                }

                return isOpen;
            }

            if (!isFileOpenInEditor())
            {
                var parameters = new RenameLocalFileOrFolderParameters(info.Path);
                dialogService.ShowRenameLocalFileDialog(parameters, (IDialogResult res) =>
                {
                    if (res is RenameLocalFileOrFolderResult result)
                    {
                        info.Path = result.NewPath;
                    }
                });
            }
            else
            {
                // A file that is open in the editor cannot be renamed from here.
                dialogService.ShowRenameNotAllowedMessageBox();
            }
        }
    }

    /// <summary>
    /// async void wrapper so the command can start the load; errors are handled inside
    /// LoadFileInfosCore.
    /// </summary>
    private async void LoadFileInfos()
    {
        await LoadFileInfosCore();
    }

    private async Task LoadFileInfosCore()
    {
        var localToken = BeginOperation();
        try
        {
            // Reloads the current folder first; an error other than cancellation falls through to
            // LoadRootAsync, which resets the trail to Root, while cancellation returns without
            // that fallback.
            if (NavigatedItems.Count != 0)
            {
                try
                {
                    var last = NavigatedItems.Last();
                    await LoadFilesInfosAsync(last.Path, localToken.Token);
                    // The finally still runs on this early return, so EndOperation is called on
                    // every path.
                    return;
                }
                catch (OperationCanceledException) { return; }
                catch (Exception) { /* Fallback to root */ }
            }

            await LoadRootAsync(localToken.Token);
        }
        catch (OperationCanceledException) { }
        catch (Exception ex)
        {
            const string Tag = nameof(LocalBrowserViewModel);
            Log.WriteRelease(Tag, $"Load files failed: {ex}");
            dialogService.ShowGenericError();
        }
        finally
        {
            EndOperation(localToken);
        }
    }

    private async Task LoadRootAsync(CancellationToken token)
    {
        // The trail is reset to just the root before loading, so it already matches the folder
        // being listed.
        NavigatedItems.Clear();
        var root = CreateRoot();
        NavigatedItems.Add(root);
        await LoadFilesInfosAsync(root.Path, token);
    }

    private List<LocalNavigatedItemViewModel> GetNavigatedItems(string fileName)
    {
        var navigatedItems = new List<LocalNavigatedItemViewModel>();

        // Separators are trimmed from both sides of the comparison, so "C:\Docs\" and "c:\docs"
        // match the same folder.
        var root = Root.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        var directoryName = Path.GetDirectoryName(fileName);
        // Ends when a parent equals Root, whatever its casing or trailing separator, and throws if
        // the walk runs out of parents first. The file must therefore lie under Root.
        while (!string.Equals(directoryName?.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), root, StringComparison.OrdinalIgnoreCase))
        {
            if (directoryName == null)
            {
                throw new InvalidOperationException($"{fileName} is not under: {Root}");
            }

            var name = Path.GetFileName(directoryName);
            var item = new LocalNavigatedItemViewModel(directoryName, name, false);
            // Each parent is put at the front, so the trail reads from the top down. For example,
            // with Root C:\Docs and file C:\Docs\A\B\f.txt, the parents visited are C:\Docs\A\B,
            // then C:\Docs\A, and the walk stops at C:\Docs, giving [Root, A, B]. A file lying
            // directly in Root gives [Root].
            navigatedItems.Insert(0, item);

            directoryName = Path.GetDirectoryName(directoryName);
        }

        // The root entry is added last but at the front, and it shows the localized root name, not
        // the folder name.
        navigatedItems.Insert(0, CreateRoot());
        return navigatedItems;
    }

    private LocalNavigatedItemViewModel CreateRoot()
    {
        return new LocalNavigatedItemViewModel(Root, SharedStrings.RootDirectory, true);
    }

    private async void Share(LocalFileInfoViewModel vm)
    {
        // The current user comes from casting the service to IUserProvider; the account and token
        // are reused for both calls below.
        var user = ((IUserProvider)brivoVia).User;
        var syncedFileResult = await telreZoService.TryGetSyncedFileByPath(user.Account, vm.Path, CancellationToken.None);
        // Only files that the integration can match to a synced file can be shared; any other file
        // shows the generic error.
        if (syncedFileResult.IsSuccess)
        {
            // While this is true, CanExecuteShare returns false; it is reset in the finally, even
            // when the details call or the dialog throws.
            SharingFileUnderway = true;
            try
            {
                // The details call supplies the existing public link, if there is one, along with
                // the access setting and the directory flag for the dialog; the dialog's result is
                // ignored.
                var file = await brivoVia.Api.FileDetails(user.Account, user.Token, user.Account, syncedFileResult.Response.Key, CancellationToken.None);
                var parameters = new ShareFileParameters(user.Account, user.Token, syncedFileResult.Response.Key,
                    vm.Name, user.Name, file.ShareInformation?.PublicShareLink, file.PublicAccess, file.IsDirectory);

                dialogService.ShowShareFileDialog(parameters, (res) => { });
            }
            catch
            {
                dialogService.ShowGenericError();
            }
            finally
            {
                SharingFileUnderway = false;
            }
        }
        else
        {
            dialogService.ShowGenericError();
        }
    }

    private bool CanExecuteShare(LocalFileInfoViewModel vm)
    {
        return !SharingFileUnderway;
    }
}
