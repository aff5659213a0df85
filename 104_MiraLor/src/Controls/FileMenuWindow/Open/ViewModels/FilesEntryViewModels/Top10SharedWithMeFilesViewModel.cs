/*
 * Shows the files shared with the current user, fetched page by page and displayed newest-modified
 * first. LoadFileInfos clears the list, then requests pages of ChunkSize and appends each one. It
 * follows the pager's cursor until the last page and only then sets LoadedSuccessfully.
 * GetFileInfosAsync aborts if the account or token changes while paging. Loading and opening both
 * run between BeginOperation and EndOperation and use the token they supply. Opening goes through
 * ISharedFileOpener, and its failures become message boxes.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using MiraLor.Controls.FileMenuWindow.Common;
using MiraLor.Controls.FileMenuWindow.Common.ViewModels;
using MiraLor.Controls.FileMenuWindow.Common.Views;
using MiraLor.Controls.FileMenuWindow.Open.ViewModels;
using MiraLor.DialogServices;
using MiraLor.BrivoVia;
using QuareFen.Localization.Resources;
using QuareFen.BrivoVia;
using MiraLor.Controls.Dialogs.Login.Bag;
using QuareFen.Wpf;
using Prism.Commands;
using MiraLor.FileOpening;
using MiraLor.Controls.FileMenuWindow.Home;
using OfficeSuite.BrivoVia;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Exceptions;
using ServerCodeErrorException = MiraLor.BrivoVia.Errors.ServerCodeErrorException;
using OfficeSuite.BrivoVia.Extensions;
using System.Windows.Data;
using System.Windows.Input;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Logging;
using MiraLor.Cloud;

namespace MiraLor.Controls.FileMenuWindow.Open.ViewModels.FilesEntryViewModels
{
    public class Top10SharedWithMeFilesViewModel : CancelAndRestartOperationViewModel, IRefreshable
    {
        /// <summary>
        /// This is the page size per request, not a cap on the total: if the server returns 10 per
        /// page, 25 shared files take three requests of 10, 10 and 5.
        /// </summary>
        protected const int ChunkSize = 10;

        private readonly List<CloudFileInfoViewModel> allItems;
        private readonly ObservableCollection<CloudFileInfoViewModel> fileInfos;
        private readonly IBrivoViaService brivoViaService;
        private readonly IMessageBoxDialogService dialogService;
        private readonly CloudFileInfoViewModelFactory cloudFileInfoViewModelFactory;
        private readonly ISupportedExtensions suportedExtensions;
        private readonly ISharedFileOpener sharedFileOpener;
        private ListCollectionView fileInfosView;
        private bool loadedSuccessfully;
        private User lastUser;

        public Top10SharedWithMeFilesViewModel(IBrivoViaService brivoViaService, ISupportedExtensions suportedExtensions, IMessageBoxDialogService dialogService, ISharedFileOpener sharedFileOpener)
        {
            this.allItems = new List<CloudFileInfoViewModel>();
            this.fileInfos = new ObservableCollection<CloudFileInfoViewModel>();
            this.fileInfosView = new ListCollectionView((IList)fileInfos);
            // Sorts by the item property named DateModified, so appended pages fall into date
            // order rather than arrival order.
            this.fileInfosView.SortDescriptions.Add(new SortDescription("DateModified", ListSortDirection.Descending));
            this.brivoViaService = brivoViaService;
            this.dialogService = dialogService;
            this.suportedExtensions = suportedExtensions;
            this.sharedFileOpener = sharedFileOpener;
            LoadFileInfosCommand = new DelegateCommand(LoadFileInfos);
            SelectFileInfoCommand = new DelegateCommand<CloudFileInfoViewModel>(SelectFileInfoAsync);
            this.cloudFileInfoViewModelFactory = new CloudFileInfoViewModelFactory();
        }

        public ICollectionView FileInfos => fileInfosView;

        public bool LoadedSuccessfully
        {
            get => loadedSuccessfully;
            set => SetProperty(ref loadedSuccessfully, value);
        }

        /// <summary>
        /// Change notification for this is raised only at the end of LoadFileInfos, not per page.
        /// </summary>
        public bool IsCurrentFolderEmpty => this.fileInfos.Count == 0;

        public bool IsInRoot => true;

        public ICommand LoadFileInfosCommand { get; }

        public ICommand SelectFileInfoCommand { get; }
        /// <summary>
        /// A Prism DelegateCommand built without a predicate always allows execution, so this
        /// reloads every time.
        /// </summary>
        public void Refresh()
        {
            if (LoadFileInfosCommand.CanExecute(null))
            {
                LoadFileInfosCommand.Execute(null);
            }
        }

        private async void LoadFileInfos(object obj)
        {
            var cts = BeginOperation();
            try
            {
                var ct = cts.Token;
                var account = brivoViaService.User.Account;
                // Both lists are cleared before the first request, so a failed or cancelled load
                // leaves on screen whatever pages arrived.
                fileInfos.Clear();
                allItems.Clear();
                string nextCursor = null;
                LoadedSuccessfully = false;
                while (true)
                {
                    var filedInfosPager = await GetFileInfosAsync(account, nextCursor, ct);
                    // Checked after the await so that a page arriving after cancellation is not
                    // added.
                    ct.ThrowIfCancellationRequested();
                    FloodFileInfos(filedInfosPager);
                    if (!filedInfosPager.IsLastPageReached())
                    {
                        nextCursor = filedInfosPager.Cursor;
                        continue;
                    }
                    LoadedSuccessfully = true;
                    break;
                }
            } 
            catch (OperationCanceledException)
            {
                
            }
            catch (Exception ex)
            {
                // Any other failure, including the account-change exception from
                // GetFileInfosAsync, is logged and leaves LoadedSuccessfully false.
                Log.WriteRelease(nameof(Top10SharedWithMeFilesViewModel), $"Load file infos failed: {ex}");
            }
            finally
            {
                EndOperation(cts);
            }
            // Raised after finally on every path, so bindings refresh even when loading stopped
            // early.
            RaisePropertyChanged(nameof(IsCurrentFolderEmpty));
            RaisePropertyChanged(nameof(IsInRoot));
        }

        private async Task<IPager<FileResult>> GetFileInfosAsync(string fileInfoAccount, string nextCursor, CancellationToken ct)
        {
            var currenUser = this.brivoViaService.User;
            // lastUser is kept between loads, so if the account or token changed since the
            // previous load, the next load's first page throws. Clearing lastUser then lets the
            // following load start fresh.
            if (lastUser != null)
            {
                if (!lastUser.IsSame(currenUser.Account, currenUser.Token))
                {
                    lastUser = null;
                    throw new InvalidOperationException("Account or token has changed");
                }
            }
            lastUser = currenUser;
            // Asks only for files with a file-open extension, sorted by modification date
            // descending, resuming from nextCursor, which is null for the first page.
            var request = new ListSharedFilesRequest
            {
                Filter = new Filter() { Suffixes = suportedExtensions.FileOpenExtensions.ToList() },
                Options = new ListOptions { Cursor = nextCursor, Order = null, Size = ChunkSize },
                SortOrder = new SortOrder() { Direction = OfficeSuite.BrivoVia.Data.SortDirection.Descending, Sort = SortNames.DateModified },
                DirsOrFiles = DirsOrFiles.Files
            };
            // Sends lastUser's account and token, which here belong to the user just validated.
            var pager = await brivoViaService.Api.FilesListSharedWithMeRecursive(this.lastUser.Account, this.lastUser.Token, request, ct);
            return pager;
        }

        private void FloodFileInfos(IPager<FileResult> pager)
        {
            // Each result becomes a view model through the factory and is added to the observable
            // collection one at a time, raising one change per item.
            var newsFileInfoVMs = pager.Items.Select(cloudFileInfoViewModelFactory.CreateFrom).ToList();
            this.allItems.AddRange(newsFileInfoVMs);
            foreach (var fileInfoVM in newsFileInfoVMs)
            {
                this.fileInfos.Add(fileInfoVM);
            }
        }

        private async void SelectFileInfoAsync(CloudFileInfoViewModel selectedFileInfo)
        {
            var cts = BeginOperation();
            try
            {
                // A null selection throws NullReferenceException here, and the general handler
                // below reports it with the cloud-failure message.
                await this.sharedFileOpener.OpenSharedFileAsync(selectedFileInfo.FileId, cts.Token);
            }
            catch (OperationCanceledException)
            { }
            catch (ServerCodeErrorException cee)
            {
                // The same-file-in-app code is ignored silently; every other server code shows its
                // localized message.
                if (cee.Code != ApiErrorCode.ME_ERROR_SAME_FILE_IN_APP)
                {
                    string message = cee.GetLocalizedErrorMessage();
                    this.dialogService.ShowErrorMessage(message, SharedStrings.ErrorTitle);
                }
            }
            catch (ServerUnavailableException)
            {
                this.dialogService.ShowErrorMessage(SharedStrings.NoConnectionError, SharedStrings.ErrorTitle);
            }
            catch (Exception ex)
            {
                Log.WriteRelease(nameof(CloudBrowserViewModel), $"Select file infos failed: {ex}");
                this.dialogService.ShowErrorMessage(SharedStrings.LoadFilesFromCloudFailed, SharedStrings.ErrorTitle);
            }
            finally
            {
                EndOperation(cts);
            }
        }
    }
}
