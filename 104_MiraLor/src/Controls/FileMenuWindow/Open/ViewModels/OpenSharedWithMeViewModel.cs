/*
 * Lists cloud items, either those shared with the user or the contents of a given cloud folder.
 * Every page is loaded before the load counts as successful. LoadFilesInfosAsync resets state and
 * then loops: fetch a page by cursor, check cancellation, convert and filter the items, append
 * them, and stop at the last page. GetFileInfosAsync records the account and token at the first
 * page and throws if either differs on a later page, so one load never mixes two sign-ins.
 */
using CommunityToolkit.Mvvm.Input;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using Prism.Commands;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using MiraLor.Controls.Dialogs.Login.Bag;
using MiraLor.Cloud;
using MiraLor.Controls.FileMenuWindow.Open.Comparers;
using MiraLor.Controls.FileMenuWindow.Open.ViewModels.FilesEntryViewModels;
using MiraLor.DialogServices;
using MiraLor.OfficeSuiteUrl;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MiraLor.Controls.FileMenuWindow.Home;

namespace MiraLor.Controls.FileMenuWindow.Open.ViewModels;

public class OpenSharedWithMeViewModel : OpenCloudMyFilesViewModel
{
    // allItems has all the items already loaded from server.
    private readonly List<CloudFileInfoViewModel> allItems;

    /// <summary>
    /// Null means no page has been fetched yet in the current load; both are reset at the start of
    /// each load.
    /// </summary>
    private string lastAccount;
    private string lastToken;

    public OpenSharedWithMeViewModel(
        string fileFilter,
        IOfficeSuiteUrlBuilder uriBuilder,
        IDialogsService dialogService,
        IBrivoViaService brivoViaService,
        IRecoveryFilesManager recoveryFilesManager,
        ILocalFileOpener localFileOpener,
        ITelreZoIntegration telreZoIntegration, 
        ITelreZoLocations telreZoLocations,
        ILogger logger)
        : base(fileFilter, uriBuilder, dialogService, brivoViaService, recoveryFilesManager, localFileOpener,telreZoIntegration, telreZoLocations, logger)
    {
        allItems = new List<CloudFileInfoViewModel>();
    }

    /// <summary>
    /// Built lazily on the first call, which also sets the view's initial sort to name ascending.
    /// The descending comparers wrap the ascending ones.
    /// </summary>
    protected override ComparerSwitcher GetComparerSwitcher()
    {
        if (comparerSwitcher == null)
        {
            var comparerByNameAsc = new FileInfoNameAscendingComparer();
            var comparerByNameDesc = new ReverseComparer(comparerByNameAsc);
            var sharedDateComparer = new FileInfoDateSharedAscendingComparer();
            var dateSharedComparerDesc = new ReverseComparer(sharedDateComparer);

            comparerSwitcher = new ComparerSwitcher(comparerByNameAsc, comparerByNameDesc, sharedDateComparer, dateSharedComparerDesc);

            fileInfosView.CustomSort = comparerSwitcher.SwitchToSortByNameComparer();
        }

        return comparerSwitcher;
    }

    protected override async Task LoadFilesInfosAsync(string fileInfoKey, string fileInfoAccount, CancellationToken cancellationToken)
    {
        ClearFilesList();
        allItems.Clear();
        // Cleared before the first fetch so that a sign-in change between loads is not taken as a
        // change in the middle of a load.
        lastAccount = null;
        lastToken = null;

        string nextCursor = null;
        // Stays false if any fetch throws or is cancelled, because the true assignment comes only
        // after the loop.
        LoadedSuccessfully = false;
        while (true)
        {
            IPager<FileResult> fileResults = await GetFileInfosAsync(fileInfoAccount, fileInfoKey, nextCursor, cancellationToken);

            // Checked after the await, so a page that arrives after cancellation is never added.
            cancellationToken.ThrowIfCancellationRequested();

            FloodFileInfos(fileResults);

            // Example: page one (null cursor) returns cursor A, page two uses A and returns B, and
            // page three uses B and reports the last page. Three fetches are made and the loop
            // ends after adding the third page.
            bool isLastPageReached = fileResults.IsLastPageReached();
            if (isLastPageReached)
            {
                break;
            }

            nextCursor = fileResults.Cursor;
        }

        LoadedSuccessfully = true;
        // Emptiness is announced only once all pages are in.
        RaisePropertyChanged(nameof(IsCurrentFolderEmpty));
    }

    private async Task<IPager<FileResult>> GetFileInfosAsync(string fileInfoAccount, string fileInfoKey, string nextCursor, CancellationToken ct)
    {
        var user = ((IUserProvider)brivoViaService).User;
        // Example: the first page records account X; if the user is X2 when the second page is
        // fetched, both fields are cleared and the load fails with this exception.
        if ((lastAccount != null && lastAccount != user.Account) || (lastToken != null && lastToken != user.Token))
        {
            lastAccount = null;
            lastToken = null;
            throw new InvalidOperationException("Account or token has changed");
        }
        lastAccount = user.Account;
        lastToken = user.Token;
        IPager<FileResult> fileResults;
        // The empty-key branch lists items shared with the user, files only. The other branch
        // lists the given folder of the given account. Both ask for pages of 100.
        if (fileInfoKey == "")
        {
            var listSharedFilesRequest = new ListSharedFilesRequest
            {
                Options = new ListOptions {Cursor = nextCursor, Order = null, Size = 100},
                DirsOrFiles = DirsOrFiles.FilesOnly
            };
            fileResults = await brivoViaService.Api.FilesListSharedWithMe(user.Account, user.Token, listSharedFilesRequest, ct);
        }
        else
        {
            fileResults = await brivoViaService.Api.FilesList(user.Account, user.Token, fileInfoAccount, fileInfoKey, 100, nextCursor, ct);
        }

        return fileResults;
    }

    private void FloodFileInfos(IPager<FileResult> pager)
    {
        // Each result is converted and then dropped if it fails the extension filter; the kept
        // items go to both allItems and the bound list.
        var currentFileInfoViewModels = pager.Items.
            Select(Convert).
            Where(openFilesFilter.FilterByExtension).
            ToList();

        allItems.AddRange(currentFileInfoViewModels);

        foreach (CloudFileInfoViewModel fileInfo in currentFileInfoViewModels)
        {
            fileInfos.Add(fileInfo);
        }
    }
}
