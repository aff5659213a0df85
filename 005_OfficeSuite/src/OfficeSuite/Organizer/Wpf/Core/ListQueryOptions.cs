using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Services;
using AccountFolder = OfficeSuite.Organizer.Core.AccountFolder;

namespace OfficeSuite.Organizer.Wpf.Core
{
    /// <summary>
    /// What one list shows: its folders and accounts, the filter columns and the search with its
    /// queries and parameters, fixed when the list is created. The list form holds one query a
    /// searched entity (contacts, then groups); SearchQuery is the first one's SQL.
    /// </summary>
    public class ListQueryOptions
    {
        public ListQueryOptions(
            AccountItem initialSelection,
            FilterColumns columns,
            string searchText,
            IReadOnlyList<SearchQuery> searchQueries,
            IReadOnlyDictionary<Guid, SpecialKeywords> parameters,
            SearchType searchType,
            LogicalOperator searchLogicalOperator,
            IEnumerable<Account> accounts,
            IEnumerable<AccountFolder> accountFolders)
            : this(initialSelection, columns, searchText, searchQueries.FirstOrDefault()?.SqlQuery ?? string.Empty, parameters, searchType, searchLogicalOperator, accounts, accountFolders)
        {
            SearchQueries = searchQueries;
        }

        public ListQueryOptions(
            AccountItem initialSelection,
            FilterColumns columns,
            string searchText,
            string searchQuery,
            IReadOnlyDictionary<Guid, SpecialKeywords> parameters,
            SearchType searchType,
            LogicalOperator searchLogicalOperator,
            IEnumerable<Account> accounts,
            IEnumerable<AccountFolder> accountFolders)
        {
            InitialSelection = initialSelection;
            Columns = columns;
            SearchText = searchText;
            SearchQuery = searchQuery;
            SearchQueries = Array.Empty<SearchQuery>();
            Parameters = parameters;
            SearchType = searchType;
            SearchLogicalOperator = searchLogicalOperator;
            Accounts = accounts;
            AccountFolders = accountFolders;
        }

        public AccountItem InitialSelection { get; }

        public FilterColumns Columns { get; }

        public string SearchText { get; }

        public IReadOnlyList<SearchQuery> SearchQueries { get; }

        public string SearchQuery { get; }

        public IReadOnlyDictionary<Guid, SpecialKeywords> Parameters { get; }

        public SearchType SearchType { get; }

        public LogicalOperator SearchLogicalOperator { get; }

        public IEnumerable<Account> Accounts { get; }

        public IEnumerable<AccountFolder> AccountFolders { get; }
    }
}
