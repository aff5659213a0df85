/*
 * MimeKit mailbox addresses grouped by header role. Sender is a single address, while the other
 * roles are sequences.
 */
using System.Collections.Generic;
using MimeKit;

namespace OfficeSuite.Mail.Core.Mime;
public interface IMailBoxAddresses
{
    MailboxAddress Sender { get; }
    IEnumerable<MailboxAddress> From { get; }
    IEnumerable<MailboxAddress> To { get; }
    IEnumerable<MailboxAddress> Cc { get; }
    IEnumerable<MailboxAddress> Bcc { get; }
    IEnumerable<MailboxAddress> ReplyTo { get; }
}
