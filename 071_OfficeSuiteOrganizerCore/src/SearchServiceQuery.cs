/*
 * Bundles a search's text, the SQL built for it and its special-keyword parameters keyed by Guid.
 * A null parameter map becomes an empty one, so Parameters is never null.
 */
using System.Collections.Generic;
using OfficeSuite.Organizer.Core.Data;

namespace OfficeSuite.Organizer.Core
{
    public class SearchServiceQuery
    {
        public SearchServiceQuery(string searchText, string sqlQuery,
            IReadOnlyDictionary<System.Guid, SpecialKeywords> parameters)
        {
            SearchText = searchText;
            SqlQuery = sqlQuery;
            Parameters = parameters ?? new Dictionary<System.Guid, SpecialKeywords>();
        }
        public string SearchText { get; }

        public string SqlQuery { get; }

        public IReadOnlyDictionary<System.Guid, SpecialKeywords> Parameters { get; }
    }
}
