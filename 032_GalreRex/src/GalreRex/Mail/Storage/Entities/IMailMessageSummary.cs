/*
 * Describes the full stored summary of a mail message. It extends the light summary with address
 * and part collections, message and reply identifiers, a content preview, copy and append markers,
 * and remote identifiers. Addresses and MessageParts are the settable collections. From, Sender,
 * ReplyTo, To, Cc, Bcc, Attachments, Bodies and Body are read-only, and the implementation decides
 * how they are drawn from those collections.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Mail.Common.Contracts;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Mail.Storage.Entities;

public interface IMailMessageSummary : IMailMessageSummaryLight, IHasAccount, IHasFlags, IHasUid, IHasUtcDeliveryDate, IHasLocalDeliveryDate,
                                       IHasSubject, IHasFolderId, ISupportAttachments, IHasSenderCache, IHasToCache, IHasSize, IHasImportance,
                                       IHasCombinedFlags, IHasClientFlags
{
   ICollection<MailMessageSummaryAddress> Addresses { get; set; }

   bool Append { get; set; }

   IEnumerable<MailMessagePart> Attachments { get; }

   IEnumerable<MailMessageSummaryAddress> Bcc { get; }

   IEnumerable<MailMessagePart> Bodies { get; }

   /// <summary>
   /// Body is a single part and Bodies a sequence, so code that needs more than one body part has
   /// to read Bodies.
   /// </summary>
   MailMessagePart Body { get; }

   IEnumerable<MailMessageSummaryAddress> Cc { get; }

   string ContentPreview { get; set; }

   /// <summary>
   /// Nullable, so a summary can carry no CopyOf value at all.
   /// </summary>
   ulong? CopyOf { get; set; }

   IEnumerable<MailMessageSummaryAddress> From { get; }

   string InReplyTo { get; set; }

   string MessageId { get; set; }

   ICollection<MailMessagePart> MessageParts { get; set; }

   IEnumerable<MailMessageSummaryAddress> ReplyTo { get; }

   IEnumerable<MailMessageSummaryAddress> Sender { get; }

   IEnumerable<MailMessageSummaryAddress> To { get; }

   string RemoteId { get; set; }

   // IMAP or POP3 remote-side folder Id
   ulong RemoteFolderId { get; set; }

   // utc time of the message as given from the sender.
   DateTime UtcDate { get; set; }
}
