/*
 * Storage-side service for composing mail. It produces or reloads composition data for new, reply
 * and saved messages, saves a composition with its metadata, and lists stored metadata. It checks
 * that parts have content, creates attachment, RFC 822 and inline parts, and saves their content
 * from streams. It also builds new, prefilled or reply messages for an outgoing account.
 */
using System.Threading.Tasks;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using System.Collections.Generic;
using System.IO;
using MimeKit;
using OfficeSuite.Organizer.Core;

namespace OfficeSuite.Mail.Core.ServiceInterfaces;

public interface IMailCompositionService
{
    Task<MailCompositionData> GetMailCompositionDataAsync(AccountItem newMessage, AccountItem inReplyOfMessage, MailComposeType mailComposeType);

    Task<MailCompositionData> LoadMailCompositionDataAsync(int tempMessageId, ICompositionMetadata compositionMetadata);

    void SaveMailCompositionData(AccountItem tempAccountMessage, ICompositionMailMessage compositionMailMessage, ICompositionMetadata compositionMetadata);

    IEnumerable<ICompositionMetadata> GetMailCompositionMetadatas();

    Task<bool> AllPartsHaveContentAsync(IEnumerable<AccountMessagePartId> accountMessageParts);

    /// <summary>
    /// SaveAttachmentContent takes a MailMessagePart, such as the one returned here, together with
    /// the content stream.
    /// </summary>
    MailMessagePart CreateAttachmentMessagePart(FileInfo fileInfo, int destinationMessageId);

    MailMessagePart CreateRfc822MessagePart(IMailAccount sourceMailAccount, int sourceMessageId, int destinationMessageId);

    void SaveAttachmentContent(MailMessagePart messagePart, Stream stream);

    MailMessagePart CreateInlineMessagePart(int summaryId, string cid, string mimeType, string mimeSubType);

    /// <summary>
    /// contentEncoding defaults to MimeKit's ContentEncoding.Default.
    /// </summary>
    void SaveInlineContent(MailMessagePart messagePart, Stream stream, ContentEncoding contentEncoding = ContentEncoding.Default);

    MailMessageSummary BuildMessage(Account account, EmailData emailData);

    MailMessageDataContext CreateMailMessageDataContext(EmailData emailData);

    AccountItem CreateNewMessage(Account outgoingAccount);

    AccountItem CreatePrefilledMessage(Account outgoingAccount, MailMessageDataContext dataContext);

    /// <summary>
    /// additionalHeaders is optional and defaults to null.
    /// </summary>
    AccountItem CreateReplyMessage(Account outgoingAccount, MailComposeType mailComposeType, AccountItem repliedAccountMessage, IReadOnlyDictionary<string, string> additionalHeaders = null);
}
