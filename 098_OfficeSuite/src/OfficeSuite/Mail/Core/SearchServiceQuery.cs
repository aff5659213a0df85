/*
 * Immutable pair of a search text and an SQL query string, stored as given.
 */
namespace OfficeSuite.Mail.Core
{
    public class SearchServiceQuery
    {
        public SearchServiceQuery(string searchText, string sqlQuery)
        {
            SearchText = searchText;
            SqlQuery = sqlQuery;
        }

        public string SearchText { get; }

        public string SqlQuery { get; }
    }
}
