/*
 * Specializes the generic ItemModifications for mail message summaries keyed by
 * MailMessageSummaryColumn. It adds no behavior and passes the items, the per-id column values and
 * the per-column ids straight to the base constructor.
 */
namespace OfficeSuite.Mail.Core;

using System.Collections.Generic;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Mail.Storage;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Data;

/// <summary>
/// Class containing message summary update information.
/// </summary>
public class MailMessagesModifications : ItemModifications<MailMessageSummary, MailMessageSummaryColumn>
{
    public MailMessagesModifications(
        IReadOnlyList<MailMessageSummary> items,
        Dictionary<ulong, List<ColumnValue<MailMessageSummaryColumn>>> groupValuesById,
        Dictionary<MailMessageSummaryColumn, List<ulong>> groupIdsByColumn)
        : base(items, groupValuesById, groupIdsByColumn)
    {
    }
}
