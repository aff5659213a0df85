/*
 * Carries new message summaries both as one flat sequence and grouped by folder id; the
 * constructor stores both exactly as given and does not check that they agree.
 */
using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Core.Messages;

public class NewMailMessagesCreated
{
    public NewMailMessagesCreated(
        IEnumerable<MailMessageSummary> mailMessages,
        IReadOnlyDictionary<ulong, IEnumerable<MailMessageSummary>> mailMessagesByFolderId)
    {
        MailMessages = mailMessages;
        MailMessagesByFolderId = mailMessagesByFolderId;
    }

    public IReadOnlyDictionary<ulong, IEnumerable<MailMessageSummary>> MailMessagesByFolderId { get; }

    public IEnumerable<MailMessageSummary> MailMessages { get; }
}
