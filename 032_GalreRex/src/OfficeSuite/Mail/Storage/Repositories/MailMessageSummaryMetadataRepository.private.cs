/*
 * Implements the interface's InsertOrUpdate explicitly by handing the given list unchanged to the
 * InsertOrUpdate inherited from DataRepository, so callers holding only the interface can save
 * metadata items.
 */
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.RepositoryInterfaces;
using System.Collections.Generic;

namespace OfficeSuite.Mail.Storage.Repositories
{
    internal partial class MailMessageSummaryMetadataRepository : IMailMessageSummaryMetadataRepository
    {
        void IMailMessageSummaryMetadataRepository.InsertOrUpdate(IReadOnlyList<MailMessageSummaryMetadata> items)
        {
            base.InsertOrUpdate(items);
        }
    }
}
