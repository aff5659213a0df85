/*
 * Base list view model that owns an observable item collection built by a factory, tracks the
 * selection and produces sorted collection views over the items. A derived class supplies
 * ListQueryOptions through CreateListQueryOptions. CreateItems passes these, together with
 * FolderOptions, Highlights and a sort, to the factory to replace Items. Removing an account from
 * the application raises InvalidationRequired, and Count and CountChanged read straight from the
 * current Items. The nested SearchFilterBuilder turns a SearchFolder into search options plus the
 * list of account folders that the search covers.
 */
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.CollectionView;
using OfficeSuite.Organizer.Wpf.Controls;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Data;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Services;
using Prism.Mvvm;
using System;

namespace OfficeSuite.Organizer.Wpf.ViewModels
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Framework;
    using Organizer.Common.Data;
    using Organizer.Common.Interfaces;
    using Organizer.Core.Data;
    using Organizer.Storage.Entities;
    using Organizer.Wpf.Controls.OrganizerListView;

    public abstract class ListViewModelBase<TViewModel> : BindableBase, IListViewModelBase, IDisposable
        where TViewModel : class, IListViewDataItem, IHasFolderId, IHasAccount, IHasId
    {
        private bool disposedValue;

        protected readonly ILogger logger;
        protected readonly IApplication application;
        protected readonly IObservableAccountItemCollectionFactory<TViewModel> collectionFactory;
        /// <summary>
        /// Sort settings stored by the constructor. CreateItems and CreateView take their own sort
        /// arguments instead of reading these fields.
        /// </summary>
        protected readonly SortDirection sortDirection;
        protected readonly SortType sortType;

        private FolderOptions folderOptions;

        public FolderOptions FolderOptions
        {
            get { return folderOptions; }
            set { SetProperty(ref folderOptions, value); }
        }

        /// <summary>
        /// Builds a new collection from fresh query options each time, so Highlights and
        /// FolderOptions must already hold the wanted values before the call.
        /// </summary>
        protected void CreateItems(SortDirection sortDirection, SortType sortType)
        {
            var listQueryOptions = CreateListQueryOptions();
            Items = collectionFactory.CreateCollection(listQueryOptions, FolderOptions, Highlights, sortDirection, sortType);
        }

        private SelectionInfoBase<TViewModel> selectionInfo;

        public SelectionInfoBase<TViewModel> SelectionInfo
        {
            get { return selectionInfo; }
            set { SetProperty(ref selectionInfo, value); }
        }

        public event EventHandler<EventArgs> InvalidationRequired;

        private IObservableAccountItemCollection<TViewModel> items;

        public IObservableAccountItemCollection<TViewModel> Items
        {
            get { return this.items; }
            protected set { this.SetProperty(ref this.items, value); }
        }

        /// <summary>
        /// Handlers attach to whichever collection Items holds at subscription time. Items must be
        /// non-null then, and handlers stay on the old collection if CreateItems later replaces it.
        /// </summary>
        public event EventHandler<EventArgs> CountChanged
        {
            add { this.Items.CountChanged += value; }
            remove { this.Items.CountChanged -= value; }
        }

        /// <summary>
        /// Requires Items to have been created, since it reads the collection directly.
        /// </summary>
        public int Count => this.Items.Count;

        public ListViewModelBase(
            ILogger logger,
            IApplication application,
            IObservableAccountItemCollectionFactory<TViewModel> collectionFactory,
            SortDirection sortDirection,
            SortType sortType)
        {
            this.logger = logger;
            this.application = application;
            this.collectionFactory = collectionFactory;
            this.sortDirection = sortDirection;
            this.sortType = sortType;
            // Matched by the unsubscribe in Dispose.
            this.application.AccountRemoved += this.Application_AccountRemoved;
            SelectionInfo = new SelectionInfoBase<TViewModel>();
        }

        public SearchFolderHighlights Highlights { get; protected set; }

        /// <summary>
        /// Passes the selected item's account and id to the collection, or null when nothing or a
        /// group header is selected.
        /// </summary>
        public ICollectionView CreateView(SortDirection sortDirection, SortType sortType)
        {
            AccountItem selectedAccountItem = null;

            if (this.SelectionInfo.SelectedItem != null && !this.SelectionInfo.SelectedItem.IsGroup)
            {
                selectedAccountItem = new AccountItem(this.SelectionInfo.SelectedItem.Account, this.SelectionInfo.SelectedItem.Id);
            }

            return this.Items.CreateCollectionView(sortDirection, selectedAccountItem, sortType);
        }

        /// <summary>
        /// A null query gives an empty dictionary. Otherwise the result is a new dictionary keyed
        /// like the query metadata parameters, with each value cast to SpecialKeywords.
        /// </summary>
        protected IReadOnlyDictionary<Guid, Organizer.Core.Data.SpecialKeywords> GetSqlQueryParameters(SearchQuery searchQuery)
        {
            IReadOnlyDictionary<Guid, Organizer.Core.Data.SpecialKeywords> sqlParameters = new Dictionary<Guid, Organizer.Core.Data.SpecialKeywords>();

            if (searchQuery != null)
            {
                sqlParameters = searchQuery.Metadata.Parameters.ToDictionary(x => x.Key, y => (Organizer.Core.Data.SpecialKeywords)y.Value);
            }

            return sqlParameters;
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        protected abstract ListQueryOptions CreateListQueryOptions();

        /// <summary>
        /// The disposedValue flag makes repeated calls no-ops. Only the disposing path releases
        /// Items and detaches from AccountRemoved.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    this.Items.Dispose();
                    this.application.AccountRemoved -= this.Application_AccountRemoved;
                }

                this.disposedValue = true;
            }
        }

        /// <summary>
        /// Turns an account removal into InvalidationRequired for any subscriber.
        /// </summary>
        private void Application_AccountRemoved(object sender, AccountEventArgs e)
        {
            this.RaiseInvalidationRequired();
        }

        protected void RaiseInvalidationRequired()
        {
            this.InvalidationRequired?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Maps a SearchFolder's search type to the account folders it covers. The type chooses
        /// between the source folder alone, the source folder with its subtree, one account's whole
        /// tree, or every eligible account's tree.
        /// </summary>
        protected class SearchFilterBuilder
        {
            private readonly IApplication application;

            public SearchFilterBuilder(IApplication application)
            {
                this.application = application;
            }

            /// <summary>
            /// Returns the source folder followed by all its subfolders, or an empty list when the
            /// account has no folder with that id.
            /// </summary>
            private IEnumerable<FolderBase> GetFolderAndItsSubFolders(IAccount account, SearchFolder searchFolder)
            {
                var folderWithMetadata = new List<FolderBase>();
                var folder = account.Folders.GetFolder(searchFolder.SourceFolderId);

                if (folder != null)
                {
                    folderWithMetadata.Add(folder);
                    folderWithMetadata.AddRange(account.Folders.GetSubFoldersRecursive(folder.Id));
                }

                return folderWithMetadata;
            }

            /// <summary>
            /// Keeps a folder only if it has neither the Sent flag nor the Outbox flag, so a folder
            /// with either flag is excluded.
            /// </summary>
            private bool FolderFilter(FolderBase folder)
            {
                return !folder.FolderFlags.HasFlag(Organizer.Common.Enums.FolderFlags.Sent) &&
                       !folder.FolderFlags.HasFlag(Organizer.Common.Enums.FolderFlags.Outbox);
            }

            /// <summary>
            /// Same shape as GetFolderAndItsSubFolders, but it starts from the account's root
            /// folder with metadata.
            /// </summary>
            private IEnumerable<FolderBase> GetRootFolderAndItsSubFolders(IAccount account)
            {
                var folderWithMetadata = new List<FolderBase>();
                var folder = account.Folders.GetRootFolderWithMetadata();

                if (folder != null)
                {
                    folderWithMetadata.Add(folder);
                    folderWithMetadata.AddRange(account.Folders.GetSubFoldersRecursive(folder.Id));
                }

                return folderWithMetadata;
            }

            /// <summary>
            /// Any other search type, or an account that is not found, leaves the folder list
            /// empty. Example: for CurrentAccount, a root R with subfolders Inbox and Sent yields R
            /// and Inbox.
            /// </summary>
            public (SearchOptions, FilterOptions) BuildSearchAndFilterOptions<TAccount>(SearchFolder searchFolder)
                where TAccount : class, IAccount
            {
                IEnumerable<AccountFolder> accountFolders = Enumerable.Empty<AccountFolder>();

                // Uses the source folder alone, with no account lookup and no Sent or Outbox
                // filtering.
                if (searchFolder.SearchType == Organizer.Core.Enums.SearchType.CurrentFolder)
                {
                    accountFolders = new List<AccountFolder>
                    {
                        new AccountFolder(searchFolder.Account, searchFolder.SourceFolderId)
                    };
                }
                else if (searchFolder.SearchType == Organizer.Core.Enums.SearchType.CurrentFolderAndSubfolder)
                {
                    var account = this.application.GetAccount<TAccount>(searchFolder.Account);

                    if (account != null)
                    {
                        accountFolders = GetFolderAndItsSubFolders(account, searchFolder).Where(FolderFilter)
                            .Select(f => new AccountFolder(searchFolder.Account, f.Id))
                            .ToArray();
                    }
                }
                else if (searchFolder.SearchType == Organizer.Core.Enums.SearchType.CurrentAccount)
                {
                    var account = this.application.GetAccount<TAccount>(searchFolder.Account);

                    if (account != null)
                    {
                        accountFolders = GetRootFolderAndItsSubFolders(account).Where(FolderFilter)
                            .Select(f => new AccountFolder(searchFolder.Account, f.Id))
                            .ToArray();
                    }
                }

                // Covers every account of type TAccount, filtered the same way as CurrentAccount.
                if (searchFolder.SearchType == Organizer.Core.Enums.SearchType.AllAccounts)
                {
                    var tempAccounts = new List<AccountFolder>();

                    foreach (TAccount account in this.application.GetAccounts<TAccount>())
                    {
                        // Temporary and local accounts are left out of all-account searches.
                        if (account.IsTemp || account.IsLocal)
                        {
                            continue;
                        }

                        var folders = GetRootFolderAndItsSubFolders(account);

                        folders = folders.Where(FolderFilter);

                        tempAccounts.AddRange(folders.Select(f => new AccountFolder(account.Account, f.Id)));
                    }

                    accountFolders = tempAccounts;
                }

                SearchOptions searchOptions = new SearchOptions
                {
                    SearchText = searchFolder.SearchText,
                    SearchType = searchFolder.SearchType
                };

                // The filter carries the folder list built above together with the SearchFolder's
                // filter columns.
                FilterOptions filterOptions = new FilterOptions(accountFolders, searchFolder.FilterColumns);

                return (searchOptions, filterOptions);
            }
        }
    }
}
