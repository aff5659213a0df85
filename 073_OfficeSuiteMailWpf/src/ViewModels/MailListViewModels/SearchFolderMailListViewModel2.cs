/*
 * Shows the results of a saved search as a sorted, virtualized mail list. The constructor takes
 * folder options from the search's source folder, builds search and filter options from the search
 * folder, and subscribes to folder events on each account the filter covers; Dispose unsubscribes
 * from the same accounts. When a filtered folder's flags or parent change, or the folder is
 * deleted, the list calls RaiseInvalidationRequired. VirtualItemSourceFactory turns the search
 * text into a SQL-style query and passes it, with the sort, to the injected factory.
 */
using OfficeSuite.Localization.Resources;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.QueryLanguage.Mail;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.DataVirtualization;
using OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands;
using OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands2;
using SearchOptions = OfficeSuite.Organizer.Wpf.Data.SearchOptions;
using SortDirection = OfficeSuite.Framework.SortDirection;
using FilterOptions = OfficeSuite.Organizer.Wpf.FilterOptions;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Data;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Services;
using OfficeSuite.Organizer.Wpf.ViewModels;

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels
{
    using Enums = OfficeSuite.Organizer.Wpf.Enums;

    public class SearchFolderMailListViewModel2 : MailListViewModelBase2
    {
        private readonly Func<ViewMode, TitleDisplayMode, ListQueryOptions, Sort, IVirtualCollectionViewManager> virtualItemsSourceFactory;
        private readonly SearchFolder searchFolder;
        private readonly SearchOptions searchOptions;
        /// <summary>
        /// Assigned in the constructor; its Accounts decide which accounts are subscribed and later
        /// unsubscribed, and its AccountFolders decide which folder events matter.
        /// </summary>
        private FilterOptions filterOptions;

        public SearchFolderMailListViewModel2(SortDirection sortDirection, Enums.SortType sortType, Func<ViewMode, TitleDisplayMode, ListQueryOptions, Sort, IVirtualCollectionViewManager> virtualItemsSourceFactory, SearchFolder searchFolder, Organizer.Core.IApplication application, IGlobalSettings settings, OfficeSuite.Framework.ILogger logger, ShowProgressInteractionRequest showProgressInteractionRequest)
            : base(logger, application, sortDirection, sortType, showProgressInteractionRequest)
        {
            this.virtualItemsSourceFactory = virtualItemsSourceFactory;
            this.searchFolder = searchFolder;

            // Only FolderOptions come from the source folder; if the account or folder can't be
            // resolved they keep their default.
            var account = application.GetAccount<IMailAccount>(searchFolder.Account);

            if (account is not null)
            {
                var folderItem = account.Folders.GetFolder(searchFolder.SourceFolderId);

                if (folderItem is not null)
                {
                    FolderOptions = folderItem.GetOptions();
                }
            }

            MailListSourceName = OfficeStrings.OSM_SearchResults;
            // Names the list by its trimmed search text wrapped in double quotes, so "  invoice "
            // becomes the word invoice inside quotes.
            NamedObjectName = '"' + searchFolder.SearchText.Trim() + '"';

            (SearchOptions searchOptions, FilterOptions filterOptions) = (new SearchFilterBuilder(application)).BuildSearchAndFilterOptions<IMailAccount>(searchFolder);
            // One builder call yields both: filterOptions scopes accounts, folders and columns,
            // and searchOptions holds the text and logical operator.
            this.filterOptions = filterOptions;
            this.searchOptions = searchOptions;

            // Built from the search options; CreateListQueryOptionsInternal later also uses it to
            // build the query.
            Highlights = new SearchFolderHighlights(logger, searchOptions);

            // Subscribes once per account in the filter; an account that can't be resolved is
            // skipped here and again in Dispose.
            foreach (var accountItem in filterOptions.Accounts)
            {
                var mailAccount = application.GetAccount<IMailAccount>(accountItem);

                if (mailAccount is not null)
                {
                    mailAccount.FolderUpdated += MailAccount_FolderUpdated;
                    mailAccount.FoldersDeleted += MailAccount_FoldersDeleted;
                }
            }

            // Called after the filter, search options and Highlights are set.
            CreateItems(sortDirection, sortType);
        }

        public override void InitializeCommands(IMailMessageSource mailMessagesProvider, VirtualItemSelection selection)
        {
            // Unlike the folder list, no MailMessageSendCommand is set and MoveToJunkCommand is
            // never swapped for a disabled command.
            base.InitializeCommands(mailMessagesProvider, selection);

            MarkAllAsReadCommand = new MarkAllAsReadUnreadCommand(FolderOptions, mailMessagesProvider, selection, application, logger, showProgressInteractionRequest);
            ArchiveSelectedMailMessagesCommand = new ArchiveSelectedMailMessagesCommand(FolderOptions, mailMessagesProvider, selection, application, logger, showProgressInteractionRequest);
            NotJunkCommand = new NotJunkCommand(FolderOptions, mailMessagesProvider, selection, application, logger, showProgressInteractionRequest);
        }

        private void MailAccount_FolderUpdated(object sender, FolderUpdated<IFolder> e)
        {
            // Only changes to FolderFlags or ParentFolderId matter; any other updated property is
            // ignored.
            if (e.UpdatedProperties.Contains("FolderFlags") || e.UpdatedProperties.Contains("ParentFolderId"))
            {
                // The sender must be the IMailAccount that raised the event, because its Account
                // is compared below.
                var mailAccount = sender as IMailAccount;

                // Invalidates only if the changed folder is one of the filter's folders in the
                // same account.
                if (filterOptions.AccountFolders.Any(accountFolder => accountFolder.Account == mailAccount.Account && accountFolder.FolderId == e.Folder.Id))
                {
                    RaiseInvalidationRequired();
                }
            }
        }

        private void MailAccount_FoldersDeleted(object sender, FoldersDeleted<IFolder> e)
        {
            var mailAccount = sender as IMailAccount;

            // Invalidates once if any filtered folder of this account is among the deleted ones,
            // however many match.
            if (filterOptions.AccountFolders.Any(accountFolder => accountFolder.Account == mailAccount.Account && e.Folders.Any(f => f.Id == accountFolder.FolderId)))
            {
                RaiseInvalidationRequired();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Mirrors the subscription loop in the constructor, resolving each account again
            // before removing both handlers.
            foreach (var accountItem in filterOptions.Accounts)
            {
                var mailAccount = application.GetAccount<IMailAccount>(accountItem);

                if (mailAccount is not null)
                {
                    mailAccount.FolderUpdated -= MailAccount_FolderUpdated;
                    mailAccount.FoldersDeleted -= MailAccount_FoldersDeleted;
                }
            }

            base.Dispose(disposing);
        }

        public override IVirtualCollectionViewManager VirtualItemSourceFactory(ViewMode viewMode, SortDirection sortDirection, Enums.SortType sortType)
        {
            var listQueryOptions = CreateListQueryOptionsInternal();

            var sort = CreateSort(sortDirection, sortType);

            return virtualItemsSourceFactory(viewMode, TitleDisplayMode, listQueryOptions, sort);
        }

        private ListQueryOptions CreateListQueryOptionsInternal()
        {
            // Highlights turns the search text into a single query through a SqlQueryVisitor;
            // GetSqlQueryParameters then derives the parameters from that same query.
            var query = Highlights.BuildSearchQuery(searchOptions.SearchText, new SqlQueryVisitor());

            // Unlike the folder list, the search text, the query and its parameters are filled in,
            // and SearchType and the logical operator come from the search folder and its options.
            return new ListQueryOptions(
                        null, filterOptions.Columns, searchOptions.SearchText,
                        [query], GetSqlQueryParameters(query),
                        searchFolder.SearchType,
                        searchOptions.LogicalOperator, filterOptions.Accounts, filterOptions.AccountFolders);
        }
    }
}
