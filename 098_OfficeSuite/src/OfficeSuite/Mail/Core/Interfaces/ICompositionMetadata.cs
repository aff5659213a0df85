/*
 * Ids that tie a composition to stored messages: the new message, the replied-to message and the
 * last saved draft, each as a message and account pair, plus the outgoing account. It also holds
 * the compose type and the referenced message parts.
 */
using OfficeSuite.Mail.Core.Collections;
using OfficeSuite.Mail.Core.Enums;

namespace OfficeSuite.Mail.Core.Interfaces;

public interface ICompositionMetadata
{
    int NewMessageId { get; }
    int NewMessageAccountId { get; }
    int InReplyOfMessageId { get; }
    int InReplyOfMessageAccountId { get; }
    int OutgoingAccountId { get; }
    MailComposeType MailComposeType { get; }
    SingleColumnAccountMessagePartIdCollection MessageParts { get; }
    int LastSavedDraftMessageId { get; }
    int LastSavedDraftAccountId { get; }
}
