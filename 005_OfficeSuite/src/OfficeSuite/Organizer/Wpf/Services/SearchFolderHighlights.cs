using QuareFen.Core.Contracts.Interfaces;

using OfficeSuite.Framework;
using OfficeSuite.Mail.QueryLanguage;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Data;
using OfficeSuite.Organizer.Wpf.ViewModels;

using ILogger = OfficeSuite.Framework.ILogger;

namespace OfficeSuite.Organizer.Wpf.Services;

/// <summary>
/// Service for adapting a search highlight
/// </summary>
public class SearchFolderHighlights : ISupportHighlights
{
    private SearchQuery searchQuery;
    private IEnumerable<string> keywords;
    private readonly ILogger logger;
    private readonly SearchOptions searchOptions;

    /// <summary>
    /// Parameterized constructor
    /// </summary>
    /// <param name="logger">A logger used to perform logging</param>
    /// <param name="searchOptions">A data class providing all light weight keywords</param>
    public SearchFolderHighlights(ILogger logger, SearchOptions searchOptions)
    {
        this.logger = logger;
        this.searchOptions = searchOptions;
    }

    /// <summary>
    /// Builds the object for performing a search with the given query visitor
    /// </summary>
    /// <param name="searchText">The literal text of the search</param>
    /// <param name="queryVisitor">The visitor to transform the <paramref name="searchText"/> into an SQL query</param>
    /// <returns>A <see cref="SearchQuery"/>, built from the quoted keywords of the text if errors occurred</returns>
    public SearchQuery BuildSearchQuery(string searchText, ISqlQueryVisitor queryVisitor)
    {
        var metadata = queryVisitor.Visit(searchText);
        if (!metadata.Errors.Any())
        {
            // Cached for GetHighlights. It stays null until this method has run.
            searchQuery = new SearchQuery(metadata.Query, metadata.Metadata, metadata.SearchQueryType);
        }
        else
        {
            logger.LogInfo($"BuildSearchQuery: Query could not be built from text '{searchText}'");
            logger.LogInfo($"BuildSearchQuery: Query errors: {string.Join(", ", metadata.Errors.Select(x => $"'{x}'"))}");

            var tempKeywords = SearchKeywordsUtils.GetKeywords(searchText);
            var tempMetadata = queryVisitor.Visit(string.Join(" ", tempKeywords.Select(k => $"\"{k}\"")));

            searchQuery = new SearchQuery(tempMetadata.Query, tempMetadata.Metadata, tempMetadata.SearchQueryType);
        }

        return searchQuery;
    }

    /// <summary>
    /// Builds the highlights from the values 
    /// </summary>
    /// <returns>An string enumeration of keywords, possibly empty</returns>
    public IEnumerable<string> GetHighlights(params string[] fields)
    {
        var highlights = new List<string>();

        if (searchQuery != null)
        {
            var field = fields.FirstOrDefault(x => searchQuery.Metadata.ContainsKeyword(x));
            if (field != null)
            {
                // Adding highlighting for only present fields
                highlights.AddRange(SearchKeywordsUtils.NormalizeKeywords(searchQuery.Metadata.GetKeywordsAnyIncluded(field)));
            }
        }
        else
        {
            // If an error occur and is not possible to build a query, highlight all keywords as a backup scenario
            if (keywords == null)
            {
                // Computed once and cached, so later changes to SearchOptions.SearchText are not
                // reflected.
                keywords = SearchKeywordsUtils.GetKeywords(searchOptions.SearchText);
            }

            highlights = keywords.ToList();
        }

        return highlights;
    }
}
