/*
 * Editable form of a composed message. It adds inline attachments from raw bytes or from a stored
 * part, and attachments from files, stored parts or whole stored messages. It also edits addresses
 * and address-group references for each role, adds static bodies and extra headers, and makes the
 * core text fields settable.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using MailKit.Net.Imap;
using MimeKit;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Mail.Core.MailComposition
{
    using ICompositionMailMessage = Interfaces.ICompositionMailMessage;

    public interface IMailMessageComposition : ICompositionMailMessage
    {
        /// <summary>
        /// Takes the same kind of uint hash that the byte-array overload of
        /// AddInlineAttachmentAsync receives.
        /// </summary>
        MailCompositionPart FindInlineAttachment(uint hash);

        /// <summary>
        /// offset is a long position into input, and dataFormat describes the bytes.
        /// </summary>
        Task<MailCompositionPart> AddInlineAttachmentAsync(byte[] input, long offset, MailMessagePartFormat dataFormat, uint hash);
        Task<MailCompositionPart> AddInlineAttachmentAsync(AccountMessagePartId AccountMessagePartId);
        void AddInlineAttachment(MailCompositionPart mailAttachment);

        Task<MailCompositionPart> AddAttachmentAsync(FileInfo fileInfo);
        Task<MailCompositionPart> AddAttachmentAsync(AccountMessagePartId AccountMessagePartId);
        /// <summary>
        /// Attaches a whole stored account message as an RFC 822 part.
        /// </summary>
        Task<MailCompositionPart> AddRfc822AttachmentAsync(AccountItem sourceAccountMessage);
        void AddAttachment(MailCompositionPart mailAttachment);
        void RemoveAttachment(MailCompositionPart mailAttachment);

        void AddAddress(MailMessageAddress address, MailMessageSummaryAddressTypes type);
        void InsertAddress(int index, MailMessageAddress address, MailMessageSummaryAddressTypes type);
        bool RemoveAddress(MailMessageAddress address, MailMessageSummaryAddressTypes type);
        void ClearAddresses(MailMessageSummaryAddressTypes type);

        void AddAddressGroupReference(MailMessageAddressGroupReference addressGroupRef, MailMessageSummaryAddressTypes type);
        void InsertAddressGroupReference(int index, MailMessageAddressGroupReference addressGroupRef, MailMessageSummaryAddressTypes type);
        bool RemoveAddressGroupReference(MailMessageAddressGroupReference addressGroupRef, MailMessageSummaryAddressTypes type);

        Task<MailCompositionPart> AddStaticBodiesAsync(AccountMessagePartId AccountMessagePartId);

        void AddAdditionalHeader(string key, string value);

        /// <summary>
        /// new re-declares these inherited read-only properties with setters. Code typed as the
        /// base interface still sees only the getters.
        /// </summary>
        new string Body { get; set; }
        new string MessageId { get; set; }
        new string Subject { get; set; }
        new MailImportance Importance { get; set; }
        new string InReplyTo { get; set; }
        new IEnumerable<string> References { get; set; }
        /// <summary>
        /// ComposeType is settable here and does not appear in the base read-only view.
        /// </summary>
        MailComposeType ComposeType { get; set; }

        ICompositionMailMessage DeepCloneMailMessageComposition();
    }
}
