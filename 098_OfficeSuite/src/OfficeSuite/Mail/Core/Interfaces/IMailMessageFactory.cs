/*
 * Turns a protocol-specific entity T into a stored message summary for an account and folder, or
 * rebuilds an existing summary from such an entity.
 */
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Mail.Core.Interfaces;

public interface IMailMessageFactory<T>
{
    MailMessageSummary Create(Account account, ulong folderId, T protocolEntity);
    void Rebuild(MailMessageSummary mailMessage, T protocolEntity);
}
