/*
 * Bundles a MIME entity with the name, part type and account identifiers of the message part it
 * belongs to, copying the part id and account out of the supplied AccountMessagePartId when one is
 * given.
 */
using MimeKit;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Mail.Core
{
   public class MessagePartToEntityMapping
   {
      public MessagePartToEntityMapping(AccountMessagePartId updateAttachmentData, MailMessagePartTypes mailMessagePartTypes, string messagePartName, MimeEntity mimeEntity)
      {
         UpdateAttachmentData = updateAttachmentData;
         MessagePartName = messagePartName;
         MimeEntity = mimeEntity;
         // With no id data the part id falls back to 0 and, on the line after next, Account falls
         // back to null; otherwise the stored id is cast to int.
         MessagePartId = updateAttachmentData != null ? (int)updateAttachmentData.MessagePartId : 0;
         MessagePartTypes = mailMessagePartTypes;
         Account = updateAttachmentData?.Account;
      }

      public AccountMessagePartId UpdateAttachmentData { get; private set; }
      public string MessagePartName { get; private set; }
      public MimeEntity MimeEntity { get; private set; }
      public Account Account { get; private set; }
      public int MessagePartId { get; private set; }
      public MailMessagePartTypes MessagePartTypes { get; private set; }
   }
}
