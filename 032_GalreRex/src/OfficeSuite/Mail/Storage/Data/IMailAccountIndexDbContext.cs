/*
 * Exposes one index repository per searchable aspect of a message: subject, sender, To, Cc and Bcc
 * recipients, part file names and part content. Each is typed by its own index entity, so callers
 * choose the field to search or clean up through the matching property.
 */
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Storage.Interfaces;

namespace OfficeSuite.Mail.Storage.Data;

public interface IMailAccountIndexDbContext
{
    public IIndexEntityRepository<MailMessageSubjectIndex> SubjectIndexes { get; }
    public IIndexEntityRepository<MailMessageSenderIndex> SenderIndexes { get; }
    public IIndexEntityRepository<MailMessageToIndex> ToIndexes { get; }
    public IIndexEntityRepository<MailMessageCcIndex> CcIndexes { get; }
    public IIndexEntityRepository<MailMessageBccIndex> BccIndexes { get; }
    public IIndexEntityRepository<MailMessagePartFileNameIndex> PartFileNameIndexes { get; }
    public IIndexEntityRepository<MailMessagePartContentIndex> PartContentIndexes { get; }
}
