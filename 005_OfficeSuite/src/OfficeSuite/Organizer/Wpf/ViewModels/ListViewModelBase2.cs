/*
 * Shared base for organizer list view models. It keeps the initial sort settings and folder
 * options, and raises InvalidationRequired whenever the application reports a removed account,
 * until Dispose detaches that handler. GetSqlQueryParameters turns a search query's metadata
 * parameters into a Guid-keyed dictionary of SpecialKeywords. The nested SearchFilterBuilder turns
 * a SearchFolder into SearchOptions (text and search type) plus FilterOptions, which list the
 * account and folder pairs to search. Those pairs are chosen by search scope, with junk mail
 * folders and recycle bins left out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.Utils;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Data;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Services;
using Prism.Mvvm;
using AccountFolder = OfficeSuite.Organizer.Core.AccountFolder;
using FilterOptions = OfficeSuite.Organizer.Wpf.FilterOptions;
using SearchOptions = OfficeSuite.Organizer.Wpf.Data.SearchOptions;

namespace OfficeSuite.Organizer.Wpf.ViewModels
{
    public abstract class ListViewModelBase2 : BindableBase, IListViewModelBase, IDisposable
    {
        // To detect redundant calls
        private bool disposedValue;

        protected readonly ILogger logger;
        protected readonly IApplication application;
        /// <summary>
        /// Sort settings given at construction, kept read-only for subclasses.
        /// </summary>
        protected readonly SortDirection sortDirection;
        protected readonly SortType sortType;
        private FolderOptions folderOptions;

        public ListViewModelBase2(ILogger logger, IApplication application, SortDirection sortDirection, SortType sortType)
        {
            this.logger = logger;
            this.application = application;
            this.sortDirection = sortDirection;
            this.sortType = sortType;

            // Detached again in Dispose(bool); until then, any account removal asks listeners to
            // invalidate.
            application.AccountRemoved += Application_AccountRemoved;
        }

        /// <summary>
        /// Bindable; SetProperty raises a change only for a different value.
        /// </summary>
        public FolderOptions FolderOptions
        {
            get => folderOptions;
            set => SetProperty(ref folderOptions, value);
        }

        protected void CreateItems(SortDirection sortDirection, SortType sortType)
        {

        }

        public event EventHandler<EventArgs>? InvalidationRequired;
        public event EventHandler<EventArgs>? CountChanged;

        public int Count => -1;

        public SearchFolderHighlights Highlights { get; protected set; }

        public ICollectionView CreateView(SortDirection sortDirection, SortType sortType) => null;

        /// <summary>
        /// A null query gives an empty dictionary. Otherwise each entry is copied into a new
        /// dictionary under its Guid key, with its value cast to SpecialKeywords.
        /// </summary>
        protected IReadOnlyDictionary<Guid, SpecialKeywords> GetSqlQueryParameters(SearchQuery searchQuery)
        {
            IReadOnlyDictionary<Guid, SpecialKeywords> sqlQueryParameters = new Dictionary<Guid, SpecialKeywords>();

            if (searchQuery != null)
            {
                sqlQueryParameters = searchQuery.Metadata.Parameters.ToDictionary(x => x.Key, y => (SpecialKeywords)y.Value);
            }

            return sqlQueryParameters;
        }

        /// <summary>
        /// Builds search and filter options from a SearchFolder, looking accounts up through the
        /// application.
        /// </summary>
        protected class SearchFilterBuilder
        {
            private readonly IApplication application;

            public SearchFilterBuilder(IApplication application)
            {
                this.application = application;
            }

            /// <summary>
            /// Returns the source folder followed by all its descendants; an unknown SourceFolderId
            /// yields an empty list.
            /// </summary>
            private IEnumerable<IFolder> GetFolderAndItsSubFolders(IAccount account, SearchFolder searchFolder)
            {
                List<IFolder> folders = new List<IFolder>();

                IFolder folder = account.Folders.GetFolder(searchFolder.SourceFolderId);
                if (folder is not null)
                {
                    folders.Add(folder);
                    folders.AddRange(account.Folders.GetSubFoldersRecursive(folder.Id));
                }

                return folders;
            }

            /// <summary>
            /// Drops mail folders with the Junk attribute and any folder flagged as a recycle bin.
            /// Each folder is tested on its own flags, so a subfolder of an excluded folder passes
            /// unless it carries the flag too.
            /// </summary>
            private bool FolderFilter(IFolder folder)
            {
                return !(folder is Mail.Storage.Entities.Folder mailFolder && mailFolder.FolderAttributes.HasFlag(Mail.Common.Enums.MailFolderAttributes.Junk)) &&
                       !folder.FolderFlags.HasFlag(FolderFlags.Recyclebin);
            }

            /// <summary>
            /// Works like GetFolderAndItsSubFolders but starts at the account's root folder, so it
            /// yields the whole folder tree.
            /// </summary>
            private IEnumerable<IFolder> GetRootFolderAndItsSubFolders(IAccount account)
            {
                List<IFolder> folders = new List<IFolder>();

                IFolder folder = account.Folders.GetRootFolder();
                if (folder is not null)
                {
                    folders.Add(folder);
                    folders.AddRange(account.Folders.GetSubFoldersRecursive(folder.Id));
                }

                return folders;
            }

            /// <summary>
            /// CurrentFolder gives exactly one pair, the source folder, with no existence check and
            /// no junk or recycle-bin filter. CurrentFolderAndSubFolders and CurrentNoun give the
            /// filtered source subtree. CurrentAccount, AllFolders, Title and Start give the
            /// filtered tree of the whole account. AllAccounts and Everywhere give the trees of
            /// every non-temporary account of type TAccount. Any other type, or an account that is
            /// not found, leaves the folder list empty.
            /// </summary>
            public (SearchOptions SearchOptions, FilterOptions FilterOptions) BuildSearchAndFilterOptions<TAccount>(SearchFolder searchFolder) where TAccount : class, IAccount
            {
                IEnumerable<AccountFolder> accountFolders = Enumerable.Empty<AccountFolder>();

                if (searchFolder.SearchType == SearchType.CurrentFolder)
                {
                    accountFolders = new List<AccountFolder>
                    {
                        new AccountFolder(searchFolder.Account, searchFolder.SourceFolderId),
                    };
                }
                else if (searchFolder.SearchType is SearchType.CurrentFolderAndSubFolders or SearchType.CurrentNoun)
                {
                    // If GetAccount returns null, the folder list stays empty.
                    TAccount account = application.GetAccount<TAccount>(searchFolder.Account);
                    if (account is not null)
                    {
                        accountFolders = GetFolderAndItsSubFolders(account, searchFolder)
                            .Where(FolderFilter)
                            .Select(f => new AccountFolder(searchFolder.Account, f.Id))
                            .ToArray();
                    }
                }
                else if (searchFolder.SearchType is SearchType.CurrentAccount or SearchType.AllFolders or SearchType.Title or SearchType.Start)
                {
                    TAccount account = application.GetAccount<TAccount>(searchFolder.Account);
                    if (account is not null)
                    {
                        accountFolders = GetRootFolderAndItsSubFolders(account)
                           .Where(FolderFilter)
                           .Select(f => new AccountFolder(searchFolder.Account, f.Id))
                           .ToArray();
                    }
                }
                // This is a separate if, but its scopes match none of the branches above, so it
                // never overwrites their result.
                if (searchFolder.SearchType is SearchType.AllAccounts or SearchType.Everywhere)
                {
                    List<AccountFolder> tempAccountFolders = new();
                    foreach (TAccount account in application.GetAccounts<TAccount>())
                    {
                        // Temporary accounts are left out of cross-account searches.
                        if (account.IsTemp) continue;

                        // Each pair uses that account's own Account rather than
                        // searchFolder.Account, because the folders come from many accounts.
                        IEnumerable<AccountFolder> folders = GetRootFolderAndItsSubFolders(account)
                           .Where(FolderFilter)
                           .Select(f => new AccountFolder(account.Account, f.Id));

                        tempAccountFolders.AddRange(folders);
                    }
                    accountFolders = tempAccountFolders;
                }

                // Search text and type pass through unchanged; only the folder scope is computed.
                SearchOptions searchOptions = new()
                {
                    SearchText = searchFolder.SearchText,
                    SearchType = searchFolder.SearchType,
                };

                // Filter columns come from the search folder itself.
                FilterOptions filterOptions = new FilterOptions(accountFolders, searchFolder.FilterColumns);

                return (searchOptions, filterOptions);
            }
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
        }

        /// <summary>
        /// disposedValue makes repeated calls harmless. The event handler is detached only on the
        /// disposing path taken by Dispose(); a call with false just marks the object disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    application.AccountRemoved -= Application_AccountRemoved;
                }
                disposedValue = true;
            }
        }

        private void Application_AccountRemoved(object sender, AccountEventArgs e)
        {
            // Removing any account, whichever it is, invalidates this list.
            RaiseInvalidationRequired();
        }

        protected void RaiseInvalidationRequired()
        {
            // Raised synchronously on the caller's thread; with no handlers attached nothing
            // happens.
            InvalidationRequired?.Invoke(this, EventArgs.Empty);
        }
    }
}
