using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using Account = OfficeSuite.Organizer.Common.Data.Account;

namespace OfficeSuite.Mail.Core.Services;

using SearchServiceQuery = OfficeSuite.Organizer.Core.SearchServiceQuery;

/// <summary>
/// Free-text search over an account's stored messages: the search text's keywords are looked for
/// (as SearchOptions matches them, at the start of a word) in the subject, sender and recipients
/// that the options' columns name. With And every keyword must be found, with Or any one.
/// As the account's IItemSearchService (IAccount.Search, which the mail list asks), it runs the
/// query language's SQL on the account's index store, which attaches the mail store.
/// </summary>
internal class SearchService : ISearchService, IItemSearchService
{
    private static readonly MailMessageSummaryColumn[] SearchedColumns =
    {
        MailMessageSummaryColumn.Id, MailMessageSummaryColumn.Subject, MailMessageSummaryColumn.SenderCache, MailMessageSummaryColumn.ToCache
    };

    private readonly IMailAccountDbContext mailAccountDbContext;
    private readonly IMailAccountIndexDbContext indexDbContext;
    private readonly IAccountEmailAddressService accountEmailAddressService;
    private readonly ILogger logger;

    public SearchService(IMailAccountDbContext mailAccountDbContext, IMailAccountIndexDbContext indexDbContext,
        IAccountEmailAddressService accountEmailAddressService, ILogger logger)
    {
        this.mailAccountDbContext = mailAccountDbContext;
        this.indexDbContext = indexDbContext;
        this.accountEmailAddressService = accountEmailAddressService;
        this.logger = logger;
    }

    /// <summary>
    /// The query runs off the calling thread. An empty query, or a failure (logged), gives no ids.
    /// </summary>
    public async Task<IEnumerable<ListItemId>> SearchAsync(SearchServiceQuery searchServiceQuery, LogicalOperator logicalOperator, Func<Account, ulong, ListItemId> accountItemFactory)
    {
        try
        {
            if (!string.IsNullOrEmpty(searchServiceQuery.SqlQuery))
            {
                logger.LogDebug($"SearchService:SearchAsync - SqlQuery: {searchServiceQuery.SqlQuery}");
                return await Task.Run(() => ExecuteSearchQuery(searchServiceQuery.SqlQuery, searchServiceQuery.Parameters, accountItemFactory));
            }
        }
        catch (Exception exc)
        {
            logger.LogError(exc);
        }

        return Enumerable.Empty<ListItemId>();
    }

    /// <summary>
    /// The subset of itemIds that the query matches: the query's leading SELECT is narrowed to
    /// them, and the result is intersected with them for any other query shape.
    /// </summary>
    public IEnumerable<ListItemId> SatisfiesSearch(IReadOnlyList<ListItemId> itemIds, SearchServiceQuery searchServiceQuery, LogicalOperator logicalOperator, Func<Account, ulong, ListItemId> accountItemFactory)
    {
        try
        {
            if (!string.IsNullOrEmpty(searchServiceQuery.SqlQuery))
            {
                logger.LogDebug($"SearchService:SatisfiesSearch - SqlQuery: {searchServiceQuery.SqlQuery}");
                const string prefix = "SELECT Id FROM MailMessageSummary WHERE";
                var query = new Regex("^" + prefix).Replace(searchServiceQuery.SqlQuery, $"{prefix} Id IN ({string.Join(",", itemIds.Select(x => x.Id))}) AND");
                var matching = ExecuteSearchQuery(query, searchServiceQuery.Parameters, accountItemFactory);
                matching.IntersectWith(itemIds);
                return matching;
            }
        }
        catch (Exception exc)
        {
            logger.LogError(exc);
        }

        return Enumerable.Empty<ListItemId>();
    }

    /// <summary>
    /// A parameter's Guid in the SQL text stands for its keyword: Email, the account's address with
    /// single quotes doubled.
    /// </summary>
    private HashSet<ListItemId> ExecuteSearchQuery(string query, IReadOnlyDictionary<Guid, SpecialKeywords> parameters, Func<Account, ulong, ListItemId> accountItemFactory)
    {
        foreach (var parameter in parameters.Where(x => x.Value == SpecialKeywords.Email))
        {
            query = query.Replace(parameter.Key.ToString(), accountEmailAddressService.GetCurrentAccountEmailAddress()?.Replace("'", "''"));
        }

        return indexDbContext.ExecuteGetIdsCommand(query, accountItemFactory);
    }

    public Task<IEnumerable<int>> SearchEmailsAsync(SearchOptions searchOptions)
    {
        return Task.Run(() => (IEnumerable<int>)mailAccountDbContext.MailMessageSummaries.GetAllPartial(SearchedColumns)
            .Where(summary => Satisfies(summary, searchOptions))
            .Select(summary => (int)summary.Id)
            .ToList());
    }

    public bool SatisfiesSearch(int messageId, SearchOptions searchOptions)
    {
        var summary = mailAccountDbContext.MailMessageSummaries.FindPartial(new[] { (ulong)messageId }, SearchedColumns).FirstOrDefault();
        return summary != null && Satisfies(summary, searchOptions);
    }

    private static bool Satisfies(MailMessageSummary summary, SearchOptions searchOptions)
    {
        var keywords = searchOptions.GetKeywords().ToList();
        if (keywords.Count == 0)
        {
            return true;
        }

        var found = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
        AddFound(found, searchOptions, SearchColumns.Subject, summary.Subject);
        AddFound(found, searchOptions, SearchColumns.SenderCache, summary.SenderCache);
        AddFound(found, searchOptions, SearchColumns.ToCache, summary.ToCache);

        return searchOptions.LogicalOperator == LogicalOperator.Or
            ? found.Count > 0
            : keywords.All(found.Contains);
    }

    private static void AddFound(HashSet<string> found, SearchOptions searchOptions, SearchColumns column, string text)
    {
        if (!searchOptions.Columns.HasFlag(column) || string.IsNullOrEmpty(text))
        {
            return;
        }

        var matches = searchOptions.GetMatches(text, column.ToString());
        if (matches != null)
        {
            foreach (System.Text.RegularExpressions.Match match in matches)
            {
                found.Add(match.Value);
            }
        }
    }
}
