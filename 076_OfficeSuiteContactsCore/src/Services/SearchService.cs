/*
 * Runs saved-search SQL against the account's contacts index database and returns the matching
 * rows as list item ids. SearchAsync runs the whole query on a worker thread. SatisfiesSearch
 * narrows the same query to a given set of items and keeps only ids in that set. Before running a
 * query, both methods replace Email placeholders with the account's e-mail address. Both log any
 * exception, swallow it and return an empty sequence.
 */
using System.Text.RegularExpressions;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Contacts.Core.Services;

internal class SearchService(
    Account account,
    ILogger logger,
    IContactsAccountIndexDbContext storageContext,
    IAccountEmailAddressService accountEmailAddressService)
    : ISearchService
{
    public async Task<IEnumerable<ListItemId>> SearchAsync(
        SearchServiceQuery searchServiceQuery,
        LogicalOperator logicalOperator,
        Func<Account, ulong, ListItemId> accountItemFactory)
    {
        // Starts empty, so an empty SqlQuery or a thrown exception yields no ids.
        IEnumerable<ListItemId> result = new List<ListItemId>();

        try
        {
            if (!string.IsNullOrEmpty(searchServiceQuery.SqlQuery))
            {
                logger.LogDebug(
                    $"SearchService:SearchEventsAsync - SqlQuery: {searchServiceQuery.SqlQuery}");

                // Task.Run moves the synchronous database call off the caller's thread. An
                // exception from it surfaces at the await and is caught below.
                result = await Task.Run(() => ExecuteSearchQuery(searchServiceQuery.SqlQuery,
                    searchServiceQuery.Parameters, accountItemFactory));
            }
        }
        catch (Exception exc)
        {
            logger.LogError(exc);
        }

        return result ?? Enumerable.Empty<ListItemId>();
    }

    public IEnumerable<ListItemId> SatisfiesSearch(IReadOnlyList<ListItemId> itemIds,
        SearchServiceQuery searchServiceQuery, LogicalOperator logicalOperator,
        Func<Account, ulong, ListItemId> accountItemFactory)
    {
        IEnumerable<ListItemId> result = null;

        try
        {
            // With no query nothing can match, so an empty sequence is returned at once.
            if (string.IsNullOrEmpty(searchServiceQuery.SqlQuery))
            {
                return result ?? Enumerable.Empty<ListItemId>();
            }
            
            logger.LogDebug(
                $"SearchService:SatisfiesSearch - SqlQuery: {searchServiceQuery.SqlQuery}");

            // Narrows by id in SQL when the query prefix allows it. IntersectWith then drops any
            // returned id not in itemIds, which also covers queries that ran unnarrowed.
            var queryResult = ExecuteSatisfiesSearchQuery(searchServiceQuery.SqlQuery,
                searchServiceQuery.Parameters, itemIds, accountItemFactory);
            queryResult.IntersectWith(itemIds);
            result = queryResult;
        }
        catch (Exception exc)
        {
            logger.LogError(exc);
        }

        return result ?? Enumerable.Empty<ListItemId>();
    }

    private HashSet<ListItemId> ExecuteSearchQuery(string query,
        IReadOnlyDictionary<Guid, SpecialKeywords> parameters,
        Func<Account, ulong, ListItemId> accountItemFactory)
    {
        // Each Email parameter's Guid text in the query is replaced by the account's e-mail, with
        // single quotes doubled for SQL. A null address replaces the Guid with nothing.
        foreach (var (guid, keywords) in parameters)
        {
            if (keywords == SpecialKeywords.Email)
            {
                query = query.Replace(guid.ToString(),
                    accountEmailAddressService.GetCurrentAccountEmailAddress()?.Replace("'", "''"));
            }
        }

        // The substituted query runs as is, and the returned ids come back as a set.
        return storageContext.ExecuteGetIdsCommand(query, accountItemFactory);
    }

    private HashSet<ListItemId> ExecuteSatisfiesSearchQuery(string query,
        IReadOnlyDictionary<Guid, SpecialKeywords> parameters,
        IReadOnlyList<ListItemId> itemIds,
        Func<Account, ulong, ListItemId> accountItemFactory)
    {
        string satisfyingQuery = query;
        // Only a query starting with this exact, case-sensitive prefix is narrowed in SQL. Any
        // other query runs unchanged and relies on the caller's intersection.
        if (query.StartsWith("SELECT Id FROM Contact WHERE"))
        {
            // For items with ids 3 and 7, "SELECT Id FROM Contact WHERE Name = 'x'" becomes
            // "SELECT Id FROM Contact WHERE Id IN (3,7) AND Name = 'x'".
            string alteredQuery = $"SELECT Id FROM Contact WHERE Id IN ({string.Join(",", itemIds.Select(x => x.Id))}) AND";
            // The ^ anchor makes the regex replace only the leading prefix, never a later repeat
            // of the same text.
            satisfyingQuery = new Regex("^SELECT Id FROM Contact WHERE").Replace(query, alteredQuery);
        }

        return ExecuteSearchQuery(satisfyingQuery, parameters, accountItemFactory);
    }
}
