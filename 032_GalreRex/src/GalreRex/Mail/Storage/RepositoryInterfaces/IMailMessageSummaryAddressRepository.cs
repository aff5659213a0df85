/*
 * Adds copying to the summary address repository. The listed addresses are copied under a new
 * summary id, either in the same database or into an IAttachTarget, and the call returns a list of
 * ids.
 */
using System.Collections.Generic;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Mail.Storage.RepositoryInterfaces;

public interface IMailMessageSummaryAddressRepository : IDataRepository<MailMessageSummaryAddress, MailMessageSummaryAddressColumn>
{
    IReadOnlyList<ulong> Copy(IReadOnlyList<ulong> addressIds, ulong newSummaryId);

    IReadOnlyList<ulong> Copy<TTarget>(TTarget attachedDatabase, IReadOnlyList<ulong> addressIds, ulong newSummaryId) where TTarget : IAttachTarget;
}
