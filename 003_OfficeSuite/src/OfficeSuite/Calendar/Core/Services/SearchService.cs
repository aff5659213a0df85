/*
 * Runs prebuilt SQL search text against the calendar index store and turns the matching rows into
 * item identifiers through the caller's factory. Before execution, Email placeholders in the SQL
 * are replaced with the current account's address. SatisfiesSearch also narrows event queries to a
 * given list of ids and intersects the result with that list. Both public entry points log and
 * swallow any exception and return an empty sequence instead of null.
 */
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Calendar.Core.Extensions;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ILogger = OfficeSuite.Framework.ILogger;

namespace OfficeSuite.Calendar.Core.Services
{
    internal class SearchService : ISearchService, IItemSearchService
    {
        private readonly ILogger logger;
        private readonly ICalendarAccountIndexDbContext storageContext;
        private readonly IAccountEmailAddressService accountEmailAddressService;

        public SearchService(
            ILogger logger,
            ICalendarAccountIndexDbContext storageContext,
            IAccountEmailAddressService accountEmailAddressService)
        {
            this.logger = logger;
            this.storageContext = storageContext;
            this.accountEmailAddressService = accountEmailAddressService;
        }

        public async Task<IEnumerable<ListItemId>> SearchAsync(SearchServiceQuery searchServiceQuery, LogicalOperator logicalOperator, Func<Account, ulong, ListItemId> accountItemFactory)
        {
            // Starting with an empty list means an empty SqlQuery produces an empty result without
            // touching storage.
            IEnumerable<ListItemId> eventIds = new List<ListItemId>();
            try
            {
                if (!string.IsNullOrEmpty(searchServiceQuery.SqlQuery))
                {
                    logger.LogDebug($"SearchService:SearchEventsAsync - SqlQuery: {searchServiceQuery.SqlQuery}");
                    // Task.Run moves the synchronous database call off the calling thread. Because
                    // it is awaited inside the try, its exceptions still reach the catch below.
                    eventIds = await Task.Run(() =>
                    {
                        return ExecuteSearchQuery(searchServiceQuery.SqlQuery, searchServiceQuery.Parameters, accountItemFactory);
                    });
                }
            }
            catch (Exception exc)
            {
                logger.LogError(exc);
            }

            // This guards against a null returned by the storage call, so callers always get a
            // sequence.
            return eventIds ?? Enumerable.Empty<ListItemId>();
        }

        public IEnumerable<ListItemId> SatisfiesSearch(IReadOnlyList<ListItemId> itemIds, SearchServiceQuery searchServiceQuery, LogicalOperator logicalOperator, Func<Account, ulong, ListItemId> accountItemFactory)
        {
            // The result stays null when there is no query or the call throws, and is mapped to
            // empty on return.
            IEnumerable<ListItemId> result = null;
            try
            {
                if (!string.IsNullOrEmpty(searchServiceQuery.SqlQuery))
                {
                    logger.LogDebug($"SearchService:SatisfiesSearch - SqlQuery: {searchServiceQuery.SqlQuery}");
                    var matchingEvents = ExecuteSatisfiesSearchQuery(searchServiceQuery.SqlQuery, searchServiceQuery.Parameters, itemIds, accountItemFactory);
                    // Only ids also present in itemIds are kept, which covers queries the prefix
                    // rewrite did not narrow. For example, a search returning {1,2,5} for itemIds
                    // {2,5,7} yields {2,5}.
                    matchingEvents.IntersectWith(itemIds);
                    result = matchingEvents;
                }
            }
            catch (Exception exc)
            {
                logger.LogError(exc);
            }

            return result ?? Enumerable.Empty<ListItemId>();
        }

        private HashSet<ListItemId> ExecuteSearchQuery(string query, IReadOnlyDictionary<Guid, SpecialKeywords> parameters, Func<Account, ulong, ListItemId> accountItemFactory)
        {
            // Parameter keys are Guids embedded in the SQL text in their default hyphenated form.
            // An Email placeholder becomes the account address with single quotes
            // doubled, so O'Neil is written as O''Neil inside a string literal. A null address
            // removes the placeholder.
            foreach (var (key, value) in parameters)
            {
                if (value is SpecialKeywords.Email)
                {
                    // The address is fetched again for each Email parameter found.
                    var emailAddress = accountEmailAddressService.GetCurrentAccountEmailAddress();
                    query = query.Replace(key.ToString(), emailAddress?.Replace("'", "''"));
                }
            }

            return storageContext.ExecuteGetIdsCommand(query, accountItemFactory);
        }

        private HashSet<ListItemId> ExecuteSatisfiesSearchQuery(string query, IReadOnlyDictionary<Guid, SpecialKeywords> parameters, IReadOnlyList<ListItemId> itemIds, Func<Account, ulong, ListItemId> accountItemFactory)
        {
            var sqlQuery = query;

            // The check is a case-sensitive prefix test. For itemIds 3 and 8, the query becomes
            // "SELECT Id FROM CalendarEvent WHERE Id IN (3,8) AND" followed by the original
            // condition.
            if (query.StartsWith("SELECT Id FROM CalendarEvent WHERE"))
            {
                var eventIds = string.Join(",", itemIds.Select(x => x.Id));
                var filterByEventIdsQuery = $"SELECT Id FROM CalendarEvent WHERE Id IN ({eventIds}) AND";
                // The ^ anchor replaces only the leading occurrence, leaving any later text that
                // happens to match untouched.
                sqlQuery = new Regex("^SELECT Id FROM CalendarEvent WHERE").Replace(query, filterByEventIdsQuery);
            }

            // Placeholder substitution runs after narrowing and uses the same path as a plain
            // search.
            return ExecuteSearchQuery(sqlQuery, parameters, accountItemFactory);
        }
    }
}
