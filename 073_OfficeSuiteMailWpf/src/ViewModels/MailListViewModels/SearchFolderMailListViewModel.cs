/*
 * Builds the message list for a saved search. The constructor derives search and filter options
 * from the search folder, builds highlights from the search options and subscribes to folder
 * changes in every account of the filter; Dispose unsubscribes from the same accounts. When a
 * filtered folder changes its flags or parent, or is deleted, the list asks to be rebuilt.
 * CreateListQueryOptions turns the search text into an SQL query through the highlights and
 * combines it with the filter's accounts, folders and columns.
 */
using MiraLor.Localization;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Media;
using OfficeSuite.Mail.Common.Interfaces;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Data;
using OfficeSuite.Mail.QueryLanguage;
using OfficeSuite.Mail.QueryLanguage.Mail;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.Utils;
using OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Errors;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Organizer.Storage.Services;
using OfficeSuite.Organizer.Wpf.CollectionView;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Data;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Services;
using OfficeSuite.Organizer.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.Windows;
using System;
using System.Linq;
namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels
{
    public class SearchFolderMailListViewModel : MailListViewModelBase
    {
        private readonly ILocalization localization;
        private readonly SearchFolder searchFolder;
        private readonly SearchOptions searchOptions;
        /// <summary>
        /// Not readonly, but assigned only in the constructor. Dispose relies on it naming the same
        /// accounts that were subscribed.
        /// </summary>
        private FilterOptions filterOptions;

        public SearchFolderMailListViewModel(SortDirection sortDirection, SortType sortType, IObservableAccountItemCollectionFactory<MailMessageSummaryViewModel> collectionFactory, ILocalization localization, SearchFolder searchFolder, IApplication application, IGlobalSettings settings, ILogger logger) : base(logger, application, collectionFactory, sortDirection, sortType)
        {
            this.localization = localization;
            this.searchFolder = searchFolder;

            // The options come from the search's source folder. If the account or folder is
            // missing, FolderOptions stays as it was, and the commands below receive that value.
            if (application.GetAccount<IMailAccount>(searchFolder.Account) is IMailAccount account && account.Folders.GetFolder(searchFolder.SourceFolderId) is Folder folder)
            {
                FolderOptions = folder.GetOptions();
            }

            MailListSourceName = localization.Localize("OSM_SearchResults");
            // Example: the search text invoice with surrounding spaces becomes "invoice", with the
            // quotes included.
            NamedObjectName = $"\"{searchFolder.SearchText.Trim()}\"";

            // Item1 is the search part and Item2 the filter part; the filter decides which
            // accounts are watched below.
            var searchParameters = new SearchFilterBuilder(application).BuildSearchAndFilterOptions<IMailAccount>(searchFolder);
            searchOptions = searchParameters.Item1;
            filterOptions = searchParameters.Item2;

            // Set before CreateItems and kept for CreateListQueryOptions, which builds its SQL
            // query through it.
            Highlights = new SearchFolderHighlights(logger, searchOptions);
            foreach (Account accountId in filterOptions.Accounts)
            {
                if (application.GetAccount<IMailAccount>(accountId) is IMailAccount mailAccount)
                {
                    // Each handler added here is removed in Dispose, for the same accounts.
                    mailAccount.FolderUpdated += MailAccount_FolderUpdated;
                    mailAccount.FoldersDeleted += MailAccount_FoldersDeleted;
                }
            }
            CreateItems(sortDirection, sortType);
            CreateBaseCommands();
            MarkAllAsReadCommand = new MarkAllAsReadUnreadCommand(FolderOptions, Items, SelectionInfo, application, logger);
            ArchiveSelectedMailMessagesCommand = new ArchiveSelectedMailMessagesCommand(FolderOptions, Items, SelectionInfo, application, logger);
            NotJunkCommand = new NotJunkCommand(FolderOptions, Items, SelectionInfo, application, logger);
        }

        private void MailAccount_FolderUpdated(object sender, FolderUpdatedEventArgs<FolderBase> e)
        {
            // Only changes to the flags or the parent folder matter; other property changes do not
            // rebuild the list.
            if (e.UpdatedProperties.Contains(nameof(FolderBase.FolderFlags)) || e.UpdatedProperties.Contains(nameof(FolderBase.ParentFolderId)))
            {
                var mailAccount = sender as IMailAccount;
                // A change to a folder outside the filter, or to a folder in another account, is
                // ignored.
                if (filterOptions.AccountFolders.Any(accountFolder => accountFolder.Account == mailAccount.Account && accountFolder.FolderId == e.Folder.Id))
                {
                    RaiseInvalidationRequired();
                }
            }
        }

        private void MailAccount_FoldersDeleted(object sender, FoldersDeleted<FolderBase> e)
        {
            var mailAccount = sender as IMailAccount;
            // Rebuilds once even when several deleted folders belong to the filter, because Any
            // stops at the first match.
            if (filterOptions.AccountFolders.Any(accountFolder => accountFolder.Account == mailAccount.Account && e.Folders.Any(f => f.Id == accountFolder.FolderId)))
            {
                RaiseInvalidationRequired();
            }
        }

        protected override ListQueryOptions CreateListQueryOptions()
        {
            // Highlights turns the search text into SQL through SqlQueryVisitor; a null query
            // falls back to empty SQL below.
            SearchQuery query = Highlights.BuildSearchQuery(searchOptions.SearchText, new SqlQueryVisitor());

            // Unlike the folder view, a search has no initial selection. The search type comes
            // from the saved search, and the logical operator from the built options.
            return new ListQueryOptions(
                null,
                filterOptions.Columns,
                searchOptions.SearchText,
                query?.SqlQuery ?? string.Empty,
                GetSqlQueryParameters(query),
                searchFolder.SearchType,
                searchOptions.LogicalOperator,
                filterOptions.Accounts,
                filterOptions.AccountFolders);
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribes before base disposal, looking the accounts up again from the same
            // filter list used when subscribing.
            foreach (Account accountId in filterOptions.Accounts)
            {
                if (application.GetAccount<IMailAccount>(accountId) is IMailAccount mailAccount)
                {
                    mailAccount.FolderUpdated -= MailAccount_FolderUpdated;
                    mailAccount.FoldersDeleted -= MailAccount_FoldersDeleted;
                }
            }

            base.Dispose(disposing);
        }
    }
}
