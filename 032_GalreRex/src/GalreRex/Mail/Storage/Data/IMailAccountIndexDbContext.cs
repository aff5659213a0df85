/*
 * Declares a data context that exposes seven index repositories, one each for subject, sender, To,
 * Cc, Bcc, part file name and part content. It also offers a bulk delete of summary content by
 * summary id and a raw SQL query that turns result rows into list item ids.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Storage.Data;

public interface IMailAccountIndexDbContext : IDataContext
{
    IIndexEntityRepository<MailMessageSubjectIndex> SubjectIndexes { get; }

    IIndexEntityRepository<MailMessageSenderIndex> SenderIndexes { get; }

    IIndexEntityRepository<MailMessageToIndex> ToIndexes { get; }

    IIndexEntityRepository<MailMessageCcIndex> CcIndexes { get; }

    IIndexEntityRepository<MailMessageBccIndex> BccIndexes { get; }

    IIndexEntityRepository<MailMessagePartFileNameIndex> PartFileNameIndexes { get; }

    IIndexEntityRepository<MailMessagePartContentIndex> PartContentIndexes { get; }

    void DeleteSummaryContent(IReadOnlyList<ulong> summaryIds);

    /// <summary>
    /// The factory builds each id from an account and a ulong read from the query. Because the
    /// result is a HashSet, identical ids produced by several rows collapse into one entry.
    /// </summary>
    HashSet<ListItemId> ExecuteGetIdsCommand(string sqlCommand, Func<OfficeSuite.Organizer.Common.Data.Account, ulong, ListItemId> accountItemFactory);
}
