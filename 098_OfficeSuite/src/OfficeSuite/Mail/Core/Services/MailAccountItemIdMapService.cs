/*
 * Looks up a stored mail message summary by its local id and returns that id paired with its
 * remote id, as the account remote-item-id-map provider. Only the two needed columns are read, and
 * null comes back when no summary matches.
 */
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Mail.Core.Services;

internal class MailAccountItemIdMapService : IAccountRemoteItemIdMapProvider
{
    /// <summary>
    /// The partial read loads just these columns, since the map needs nothing else from the
    /// summary.
    /// </summary>
    private static readonly IReadOnlyList<MailMessageSummaryColumn> readColumns = new List<MailMessageSummaryColumn>
    {
        MailMessageSummaryColumn.Id,
        MailMessageSummaryColumn.RemoteId
    };

    private readonly IMailAccountDbContext dbContext;

    public MailAccountItemIdMapService(
        IMailAccountDbContext dbContext)
    {
        this.dbContext = dbContext;
    }

    public RemoteItemIdMap GetRemoteItemIdMap(ulong id)
    {
        RemoteItemIdMap? result = null;

        // FindPartial takes a list of ids, so the single id is wrapped in one and only the first
        // match is used.
        MailMessageSummary? mailEvent = dbContext.MailMessageSummaries
            .FindPartial(new List<ulong> { id }, readColumns)
            .FirstOrDefault();

        // With no matching summary, result stays null and null is returned.
        if (mailEvent != null)
        {
            result = new RemoteItemIdMap(mailEvent.Id, mailEvent.RemoteId);
        }

        return result;
    }
}
