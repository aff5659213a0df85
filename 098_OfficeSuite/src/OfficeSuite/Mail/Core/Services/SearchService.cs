using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Mail.Core.Services;

/// <summary>
/// Free-text search over an account's stored messages: the search text's keywords are looked for
/// (as SearchOptions matches them, at the start of a word) in the subject, sender and recipients
/// that the options' columns name. With And every keyword must be found, with Or any one.
/// </summary>
internal class SearchService : ISearchService
{
    private static readonly MailMessageSummaryColumn[] SearchedColumns =
    {
        MailMessageSummaryColumn.Id, MailMessageSummaryColumn.Subject, MailMessageSummaryColumn.SenderCache, MailMessageSummaryColumn.ToCache
    };

    private readonly IMailAccountDbContext mailAccountDbContext;

    public SearchService(IMailAccountDbContext mailAccountDbContext)
    {
        this.mailAccountDbContext = mailAccountDbContext;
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
