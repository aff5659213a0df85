/*
 * Searches items by query and logical operator, either in full or by filtering a given list of
 * item ids; the caller's factory turns an account and numeric id into each ListItemId result.
 */
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.ServiceInterfaces
{
    public interface IItemSearchService
    {
        Task<IEnumerable<ListItemId>> SearchAsync(
            SearchServiceQuery searchServiceQuery,
            LogicalOperator logicalOperator,
            Func<Account, ulong, ListItemId> accountItemFactory);

        IEnumerable<ListItemId> SatisfiesSearch(
            IReadOnlyList<ListItemId> itemIds,
            SearchServiceQuery searchServiceQuery,
            LogicalOperator logicalOperator,
            Func<Account, ulong, ListItemId> accountItemFactory);
    }
}
