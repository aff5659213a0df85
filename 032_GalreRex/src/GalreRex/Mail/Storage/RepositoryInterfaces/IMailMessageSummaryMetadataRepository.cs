/*
 * Adds a batch insert-or-update to the summary metadata repository, which takes all items in one
 * call.
 */
using System.Collections.Generic;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Mail.Storage.RepositoryInterfaces;

public interface IMailMessageSummaryMetadataRepository : IDataRepository<MailMessageSummaryMetadata, MailMessageSummaryMetadataColumn>
{
    void InsertOrUpdate(IReadOnlyList<MailMessageSummaryMetadata> items);
}
