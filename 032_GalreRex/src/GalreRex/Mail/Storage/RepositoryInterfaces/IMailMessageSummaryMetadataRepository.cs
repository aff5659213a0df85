using System.Collections.Generic;
using GalreRex.Mail.Storage.Entities;
using GalreRex.Organizer.Data;

namespace GalreRex.Mail.Storage.RepositoryInterfaces;

/// <summary>
/// Metadata repository with a batch write.
/// </summary>
public interface IMailMessageSummaryMetadataRepository : IDataRepository<MailMessageSummaryMetadata, MailMessageSummaryMetadataColumn>
{
    /// <summary>
    /// Inserts new items and updates existing ones in one call.
    /// </summary>
    void InsertOrUpdate(IReadOnlyList<MailMessageSummaryMetadata> items);
}
