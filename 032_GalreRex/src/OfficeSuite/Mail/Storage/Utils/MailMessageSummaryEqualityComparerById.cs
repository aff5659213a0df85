/*
 * Treats two mail message summaries as equal when their Id values match, whatever their other
 * fields. The hash comes from Id as well, so sets and dictionaries group summaries that share an
 * Id.
 */
using OfficeSuite.Mail.Storage.Entities;
using System.Diagnostics.CodeAnalysis;

namespace OfficeSuite.Mail.Storage.Utils;

public class MailMessageSummaryEqualityComparerById : IEqualityComparer<MailMessageSummary>
{
    public bool Equals(MailMessageSummary? x, MailMessageSummary? y)
    {
        return x.Id == y.Id;
    }

    public int GetHashCode([DisallowNull] MailMessageSummary obj)
    {
        return obj.Id.GetHashCode();
    }
}
