/*
 * Finds which mailbox of a MimeKit message matches an address shown in a message summary, and
 * drops results whose address cannot be used for SMTP. FindMimeMailbox picks the Sender or one
 * address list by type, prefers a case-insensitive display-name match and falls back to the
 * position index. It then filters the result through IsNonSmtpAddress.
 */
using OfficeSuite.Mail.Common.Enums;
using MimeKit;
using System;
using System.Linq;

namespace OfficeSuite.Mail.Core.Mime
{
    public static class MimeAddressResolver
    {
        public static bool IsNonSmtpAddress(string address)
        {
            bool isNonSmtp = false;

            // An address counts as non-SMTP if it is null or empty, starts with '/', starts with
            // IMCEA in any case, or has no '@' anywhere. For example, a bare name such as "Team"
            // is non-SMTP.
            if (string.IsNullOrEmpty(address)
                || address[0] == '/'
                || address.StartsWith("IMCEA", StringComparison.OrdinalIgnoreCase)
                || address.IndexOf('@') < 0)
            {
                isNonSmtp = true;
            }

            return isNonSmtp;
        }

        public static MailboxAddress FindMimeMailbox(MimeMessage mimeMessage, MailMessageSummaryAddressTypes type, int index, string displayName)
        {
            MailboxAddress mimeMailbox = null;

            if (type == MailMessageSummaryAddressTypes.Sender)
            {
                mimeMailbox = mimeMessage?.Sender;
            }
            else if (mimeMessage != null)
            {
                InternetAddressList list = null;

                switch (type)
                {
                    case MailMessageSummaryAddressTypes.From:
                        list = mimeMessage.From;
                        break;
                    case MailMessageSummaryAddressTypes.To:
                        list = mimeMessage.To;
                        break;
                    case MailMessageSummaryAddressTypes.Cc:
                        list = mimeMessage.Cc;
                        break;
                    case MailMessageSummaryAddressTypes.Bcc:
                        list = mimeMessage.Bcc;
                        break;
                    case MailMessageSummaryAddressTypes.ReplyTo:
                        list = mimeMessage.ReplyTo;
                        break;
                }

                if (list != null)
                {
                    var mailboxes = list.Mailboxes.ToList();

                    // Example: with To holding "Ann" and "Bob", displayName "bob" with index 0
                    // returns Bob. An unmatched name, or an empty displayName, falls back to the
                    // mailbox at index 0. Null names compare as empty.
                    if (!string.IsNullOrEmpty(displayName))
                    {
                        foreach (var m in mailboxes)
                        {
                            if (string.Equals(m.Name ?? string.Empty, displayName, StringComparison.OrdinalIgnoreCase))
                            {
                                mimeMailbox = m;
                                break;
                            }
                        }
                    }

                    // A negative or out-of-range index leaves the result null rather than
                    // throwing.
                    if (mimeMailbox == null && index >= 0 && index < mailboxes.Count)
                        mimeMailbox = mailboxes[index];
                }
            }

            if (mimeMailbox != null && IsNonSmtpAddress(mimeMailbox.Address))
                mimeMailbox = null;

            return mimeMailbox;
        }
    }
}
