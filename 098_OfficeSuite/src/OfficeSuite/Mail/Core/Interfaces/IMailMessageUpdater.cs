/*
 * Applies a protocol entity T to an existing summary. A separate read-flag update carries a
 * version id.
 */
using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Core.Interfaces;

public interface IMailMessageUpdater<T>
{
    void Update(MailMessageSummary mailMessage, T protocolEntity);
    void UpdateReadFlag(MailMessageSummary mailMessage, bool isRead, string versionId);
}
