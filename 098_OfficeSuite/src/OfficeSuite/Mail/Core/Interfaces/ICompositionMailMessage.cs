/*
 * Read-only view of a message being composed. It covers the body, ids, subject, importance,
 * threading headers, address lists by role, the three kinds of composition part and extra headers.
 * IMailMessageComposition extends it with setters and mutation methods, so code given only this
 * type can read a composition but not change it through this interface.
 */
using System.Collections.Generic;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.MailComposition;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Mail.Core.Interfaces;

public interface ICompositionMailMessage
{
    string Body { get; }
    string MessageId { get; }
    string Subject { get; }
    MailImportance Importance { get; }
    string InReplyTo { get; }
    IEnumerable<string> References { get; }
    IEnumerable<MailMessageAddress> From { get; }
    IEnumerable<MailMessageAddress> Sender { get; }
    IEnumerable<MailMessageAddress> To { get; }
    IEnumerable<MailMessageAddress> Cc { get; }
    IEnumerable<MailMessageAddress> Bcc { get; }
    IEnumerable<MailMessageAddress> ReplyTo { get; }
    IEnumerable<MailMessageAddress> Addresses { get; }
    IEnumerable<MailCompositionPart> StaticBodies { get; }
    IEnumerable<MailCompositionPart> InlineAttachments { get; }
    IEnumerable<MailCompositionPart> Attachments { get; }
    IReadOnlyDictionary<string, string> AdditionalHeaders { get; }
}
