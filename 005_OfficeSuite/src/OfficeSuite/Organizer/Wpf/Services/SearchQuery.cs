/*
 * Immutable holder pairing a generated query string with its visitor metadata and query type, all
 * set once by the constructor.
 */
using OfficeSuite.Mail.QueryLanguage;

namespace OfficeSuite.Organizer.Wpf.Services;

/// <summary>
/// Entity for holding search query information
/// </summary>
public class SearchQuery
{
    public SearchQuery(string sqlQuery, SqlStringVisitorMetadata metadata, int searchQueryType)
    {
        SqlQuery = sqlQuery;
        Metadata = metadata;
        SearchQueryType = searchQueryType;
    }

    public string SqlQuery { get; }

    public SqlStringVisitorMetadata Metadata { get; }

    public int SearchQueryType { get; }
}
