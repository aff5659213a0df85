/*
 * Describes the lighter form of a message summary. It holds listing fields such as folder,
 * subject, cached sender and recipient text, size, delivery date, importance, attachment count,
 * client flags and thread id, with no addresses or message parts.
 */
using System;
using OfficeSuite.Mail.Common.Contracts;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Mail.Storage.Entities;

public interface IMailMessageSummaryLight : IHasAccount, IHasFlags, IHasUid, IHasUtcDeliveryDate, IHasLocalDeliveryDate,
                                            IHasSubject, IHasFolderId, ISupportAttachments, IHasSenderCache, IHasToCache, IHasSize, IHasImportance,
                                            IHasCombinedFlags, IHasClientFlags
{
   int AttachmentsCount { get; set; }

   ulong FolderId { get; set; }

   ClientFlags ClientFlags { get; set; }

   string Subject { get; set; }

   /// <summary>
   /// SenderCache and ToCache are plain strings, kept apart from any structured address data.
   /// </summary>
   string SenderCache { get; set; }

   string ToCache { get; set; }

   ulong Size { get; set; }

   DateTime UtcDeliveryDate { get; set; }

   MailImportance Importance { get; set; }

   string ThreadUid { get; set; } 
}
