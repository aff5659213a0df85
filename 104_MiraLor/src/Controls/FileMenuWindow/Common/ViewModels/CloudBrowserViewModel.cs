#nullable enable
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using CommonServiceLocator;
using MiraLor.BrivoVia;
using MiraLor.Cloud;
using MiraLor.Controls.FileMenuWindow.Open.Comparers;
using MiraLor.Controls.FileMenuWindow.Open.ViewModels.FilesEntryViewModels;
using MiraLor.DialogServices;
using MiraLor.OfficeSuiteUrl;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Exceptions;
using Prism.Commands;
using QuareFen.BrivoVia;
using QuareFen.Localization.Resources;
using QuareFen.Logging;
using ServerCodeErrorException = MiraLor.BrivoVia.Errors.ServerCodeErrorException;

namespace MiraLor.Controls.FileMenuWindow.Common.ViewModels;

/// <summary>
/// Base class for the browsers of the signed-in user's drive: lists a folder page by page, enters
/// a folder when one is chosen (NavigatedItems holds the folders entered, the root first being
/// none) and hands a chosen file to SelectFileInfo.
/// </summary>
public abstract class CloudBrowserViewModel : BrowserViewModelBase
{
    private const string RootPath = "TelreZo > My Files";
    private const int PageSize = 100;

    protected readonly IBrivoViaService brivoViaService;
    protected readonly ObservableCollection<CloudFileInfoViewModel> fileInfos;
    protected readonly ListCollectionView fileInfosView;
    protected ComparerSwitcher? comparerSwitcher;

    private readonly CloudFileInfoViewModelFactory cloudFileInfoViewModelFactory = new CloudFileInfoViewModelFactory();
    private bool loadedSuccessfully;

    public CloudBrowserViewModel(IFileMenu? fileMenu, IOfficeSuiteUrlBuilder urlBuilder, IDialogsService dialogService, IBrivoViaService brivoViaService, IRecoveryFilesManager recoveryFilesManager, ITelreZoIntegration telreZoIntegration)
        : this(fileMenu, urlBuilder, dialogService, brivoViaService, recoveryFilesManager, telreZoIntegration, ServiceLocator.Current.GetInstance<ITelreZoLocations>())
    {
    }

    public CloudBrowserViewModel(IFileMenu? fileMenu, IOfficeSuiteUrlBuilder urlBuilder, IDialogsService dialogService, IBrivoViaService brivoViaService, IRecoveryFilesManager recoveryFilesManager, ITelreZoIntegration telreZoIntegration, ITelreZoLocations telreZoLocations)
        : base(urlBuilder, dialogService, telreZoIntegration, telreZoLocations, brivoViaService)
    {
        this.brivoViaService = brivoViaService;
        fileInfos = new ObservableCollection<CloudFileInfoViewModel>();
        fileInfosView = new ListCollectionView(fileInfos);
        GetComparerSwitcher();

        SelectFileInfoCommand = new DelegateCommand<CloudFileInfoViewModel>(SelectFileInfoAsync);
        SortByNameCommand = new DelegateCommand(() => fileInfosView.CustomSort = GetComparerSwitcher().SwitchToSortByNameComparer());
        SortByDateCommand = new DelegateCommand(() => fileInfosView.CustomSort = GetComparerSwitcher().SwitchToSortByDateModifiedComparer());
        NavigateCommand = new DelegateCommand<CloudFileInfoViewModel?>(Navigate);
        LoadFileInfosCommand = new DelegateCommand(() => _ = LoadAsync(NavigatedItems.LastOrDefault()));
    }

    public ICollectionView FileInfos => fileInfosView;

    /// <summary>
    /// The folders entered from the root, the current one last.
    /// </summary>
    public ObservableCollection<CloudFileInfoViewModel> NavigatedItems { get; } = new ObservableCollection<CloudFileInfoViewModel>();

    public bool LoadedSuccessfully
    {
        get => loadedSuccessfully;
        set => SetProperty(ref loadedSuccessfully, value);
    }

    public bool IsCurrentFolderEmpty => fileInfos.Count == 0;

    protected Predicate<object> Filter
    {
        get => fileInfosView.Filter;
        set => fileInfosView.Filter = value;
    }

    protected abstract void SelectFileInfo(CloudFileInfoViewModel selectedFileInfo);

    /// <summary>
    /// The drive path of the current folder, as the save-as page shows it.
    /// </summary>
    protected string GetCloudPath() =>
        string.Join(" > ", new[] { RootPath }.Concat(NavigatedItems.Select(folder => folder.Name)));

    /// <summary>
    /// Sorts by name first; the date sort orders by the date modified.
    /// </summary>
    protected virtual ComparerSwitcher GetComparerSwitcher()
    {
        if (comparerSwitcher == null)
        {
            var nameAscending = new FileInfoNameAscendingComparer();
            var dateAscending = new FileInfoDateModifiedAscendingComparer();
            comparerSwitcher = new ComparerSwitcher(nameAscending, new ReverseComparer(nameAscending), dateAscending, new ReverseComparer(dateAscending));
            fileInfosView.CustomSort = comparerSwitcher.SwitchToSortByNameComparer();
        }

        return comparerSwitcher;
    }

    /// <summary>
    /// Lists the folder (an empty key: the root of the user's drive), every page of it.
    /// </summary>
    protected virtual async Task LoadFilesInfosAsync(string fileInfoKey, string fileInfoAccount, CancellationToken cancellationToken)
    {
        LoadedSuccessfully = false;
        ClearFilesList();

        var user = brivoViaService.User;
        string? cursor = null;
        while (true)
        {
            Pager<FileResult> page = await brivoViaService.Api.FilesList(user.Account, user.Token, fileInfoAccount, fileInfoKey, PageSize, cursor, cancellationToken);

            // A page that comes after a newer load began is not shown.
            cancellationToken.ThrowIfCancellationRequested();
            foreach (FileResult file in page.Items)
            {
                fileInfos.Add(Convert(file));
            }

            if (page.IsLastPageReached())
            {
                break;
            }

            cursor = page.Cursor;
        }

        LoadedSuccessfully = true;
        RaisePropertyChanged(nameof(IsCurrentFolderEmpty));
    }

    protected void ClearFilesList()
    {
        fileInfos.Clear();
    }

    protected CloudFileInfoViewModel Convert(FileResult file) => cloudFileInfoViewModelFactory.CreateFrom(file);

    private async void SelectFileInfoAsync(CloudFileInfoViewModel selectedFileInfo)
    {
        if (!selectedFileInfo.IsDirectory)
        {
            SelectFileInfo(selectedFileInfo);
            return;
        }

        // The folder joins the trail only once it has loaded.
        if (await LoadAsync(selectedFileInfo))
        {
            NavigatedItems.Add(selectedFileInfo);
        }
    }

    /// <summary>
    /// Goes back to a folder of the trail (null: the root) and drops the folders after it.
    /// </summary>
    private async void Navigate(CloudFileInfoViewModel? folder)
    {
        if (await LoadAsync(folder))
        {
            while (NavigatedItems.Count > 0 && NavigatedItems.Last() != folder)
            {
                NavigatedItems.RemoveAt(NavigatedItems.Count - 1);
            }
        }
    }

    private async Task<bool> LoadAsync(CloudFileInfoViewModel? folder)
    {
        var cts = BeginOperation();
        try
        {
            await LoadFilesInfosAsync(folder?.FileId.Key ?? string.Empty, folder?.FileId.Account ?? brivoViaService.User.Account, cts.Token);
            return true;
        }
        catch (OperationCanceledException) { }
        catch (ServerCodeErrorException ex)
        {
            ShowErrorMessage(ex.GetLocalizedErrorMessage());
        }
        catch (ServerUnavailableException)
        {
            ShowErrorMessage(SharedStrings.NoConnectionError);
        }
        catch (Exception ex)
        {
            Log.WriteRelease(nameof(CloudBrowserViewModel), $"Load file infos failed: {ex}");
            ShowErrorMessage(SharedStrings.LoadFilesFromCloudFailed);
        }
        finally
        {
            EndOperation(cts);
        }

        RaisePropertyChanged(nameof(IsCurrentFolderEmpty));
        return false;
    }
}
