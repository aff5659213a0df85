/*
 * Builds one metadata record for each group entry in a message's address fields, holding the
 * account id, the group id, the field it came from and its zero-based index in that field. One
 * entry point reads organizer EmailData (From, Sender, To, Cc, Bcc); the other reads a composition
 * message, which adds ReplyTo. Each walks its fields in a fixed order and concatenates the results
 * of a private per-field iterator. Addresses that are not groups produce no record but still count
 * toward positions.
 */
namespace OfficeSuite.Mail.Core;

using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Interfaces;

internal class MailGroupMetadataBuilder
{
    public IEnumerable<MailMessageAddressGroupMetadata> BuildGroupMetadatas(EmailData emailData)
    {
        var groupMetadatas = new List<MailMessageAddressGroupMetadata>();

        // Results come out grouped by field in this order, then by position within each field.
        groupMetadatas.AddRange(BuildGroupMetadatas(emailData.From, MailMessageSummaryAddressTypes.From));
        groupMetadatas.AddRange(BuildGroupMetadatas(emailData.Sender, MailMessageSummaryAddressTypes.Sender));
        groupMetadatas.AddRange(BuildGroupMetadatas(emailData.To, MailMessageSummaryAddressTypes.To));
        groupMetadatas.AddRange(BuildGroupMetadatas(emailData.Cc, MailMessageSummaryAddressTypes.Cc));
        groupMetadatas.AddRange(BuildGroupMetadatas(emailData.Bcc, MailMessageSummaryAddressTypes.Bcc));

        return groupMetadatas;
    }

    private IEnumerable<MailMessageAddressGroupMetadata> BuildGroupMetadatas(IEnumerable<IEmailAddress> addresses, MailMessageSummaryAddressTypes type)
    {
        // i counts every entry, not just groups, so Position is the index in the full list: To =
        // [alice, group 7, bob] yields a single record with GroupId 7 and Position 1.
        for (int i = 0; i < addresses.Count(); i++)
        {
            // Matches the concrete EmailAddressGroup with an account and a positive GroupId, the
            // same account and id check used when expanding organizer groups.
            if (addresses.ElementAt(i) is EmailAddressGroup group && group.Account != null && group.GroupId > 0)
            {
                yield return new MailMessageAddressGroupMetadata
                {
                    AccountId = group.Account.Id,
                    GroupId = group.GroupId,
                    Type = type,
                    Position = i
                };
            }
        }
    }

    public IEnumerable<MailMessageAddressGroupMetadata> BuildGroupMetadatas(ICompositionMailMessage compositionMailMessage)
    {
        var groupMetadatas = new List<MailMessageAddressGroupMetadata>();

        groupMetadatas.AddRange(BuildGroupMetadatas(compositionMailMessage.From, MailMessageSummaryAddressTypes.From));
        groupMetadatas.AddRange(BuildGroupMetadatas(compositionMailMessage.Sender, MailMessageSummaryAddressTypes.Sender));
        groupMetadatas.AddRange(BuildGroupMetadatas(compositionMailMessage.To, MailMessageSummaryAddressTypes.To));
        groupMetadatas.AddRange(BuildGroupMetadatas(compositionMailMessage.Cc, MailMessageSummaryAddressTypes.Cc));
        groupMetadatas.AddRange(BuildGroupMetadatas(compositionMailMessage.Bcc, MailMessageSummaryAddressTypes.Bcc));
        groupMetadatas.AddRange(BuildGroupMetadatas(compositionMailMessage.ReplyTo, MailMessageSummaryAddressTypes.ReplyTo));

        return groupMetadatas;
    }

    private IEnumerable<MailMessageAddressGroupMetadata> BuildGroupMetadatas(IEnumerable<MailMessageAddress> addresses, MailMessageSummaryAddressTypes type)
    {
        for (int i = 0; i < addresses.Count(); i++)
        {
            // Any MailMessageAddressGroupReference qualifies, with no check on account or id;
            // inline MailMessageAddressGroup entries get no record because they have neither.
            if (addresses.ElementAt(i) is MailMessageAddressGroupReference group)
            {
                yield return new MailMessageAddressGroupMetadata
                {
                    AccountId = group.Account.Id,
                    GroupId = group.Id,
                    Type = type,
                    Position = i
                };
            }
        }
    }
}
