/*
 * Opens a compose window prefilled from a MIME message. The body comes from the first inline HTML
 * part, or failing that the first inline plain-text part, and is converted to HTML. Attachment
 * metadata comes from the message's part metadata, and To, Cc and Bcc mailbox addresses become
 * summary addresses. All of this goes into one MailMessageDataContext, which is then passed on the
 * dispatcher to a compose window service made for this call.
 */
using System;
using System.Linq;
using MimeKit;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Mime;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.Windows.Services;
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Organizer.App;

internal class ComposeWindowLauncher : IComposeWindowLauncher
{
    private readonly ITextPartToHtmlConverter textPartToHtmlConverter;
    private readonly Func<IComposeWindowService> composeWindowServiceFactory;
    private readonly MimeMessageUtils mimeMessageUtils;
    private readonly IDispatcher dispatcher;

    public ComposeWindowLauncher(ITextPartToHtmlConverter textPartToHtmlConverter,
        Func<IComposeWindowService> composeWindowServiceFactory,
        MimeMessageUtils mimeMessageUtils,
        IDispatcher dispatcher)
    {
        this.textPartToHtmlConverter = textPartToHtmlConverter;
        this.composeWindowServiceFactory = composeWindowServiceFactory;
        this.mimeMessageUtils = mimeMessageUtils;
        this.dispatcher = dispatcher;
    }

    public void LaunchComposeWindow(IMailAccount mailAccount, MimeMessage mimeMessage)
    {
        // Stays empty when no inline text part exists or the chosen part is not a TextPart, so the
        // window opens with a blank body.
        var body = string.Empty;

        // HTML wins over plain text. For a multipart/alternative with plain then html parts, the
        // html part is chosen. Parts with no ContentType fail both filters, because the
        // null-conditional comparison yields false.
        var messagePart = mimeMessage.BodyParts
                                     .Where(p => p.ContentType?.MediaType == "text"
                                                 && p.ContentType?.MediaSubtype == "html"
                                                 && !p.IsAttachment)
                                     .FirstOrDefault()
                          ?? mimeMessage.BodyParts
                                        .Where(p => p.ContentType?.MediaType == "text"
                                                    && p.ContentType?.MediaSubtype == "plain"
                                                    && !p.IsAttachment)
                                        .FirstOrDefault();

        // A null result fails the pattern match, so a missing part and a non-TextPart are handled
        // the same way.
        if (messagePart is TextPart textPart)
        {
            body = textPartToHtmlConverter.ConvertToHtml(textPart);
        }

        // Metadata is built for every part and then narrowed to those whose part types carry the
        // Attachment flag. HasFlag also matches parts that combine Attachment with other flags.
        var attachmentPartMetadata = mimeMessageUtils.CreateMessagePartMetadatas(mimeMessage)
                                                     .ToList()
                                                     .Where(m => m.MessagePart.Types.HasFlag(MailMessagePartTypes.Attachment))
                                                     .ToList();

        // OfType<MailboxAddress> drops any other InternetAddress kind, such as MimeKit group
        // addresses, so their members are not listed. Each list is tagged with its own address
        // type.
        var mailMessageContext = new MailMessageDataContext()
                                 {
                                     To = mimeMessage?.To
                                                     ?.ToList()
                                                     .OfType<MailboxAddress>()
                                                     .Select(box => CreateMailMessageSummaryAddress(box, MailMessageSummaryAddressTypes.To))
                                                     .ToList(),
                                     Cc = mimeMessage?.Cc
                                                     ?.ToList()
                                                     .OfType<MailboxAddress>()
                                                     .Select(box => CreateMailMessageSummaryAddress(box, MailMessageSummaryAddressTypes.Cc))
                                                     .ToList(),
                                     Bcc = mimeMessage?.Bcc
                                                     ?.ToList()
                                                     .OfType<MailboxAddress>()
                                                     .Select(box => CreateMailMessageSummaryAddress(box, MailMessageSummaryAddressTypes.Bcc))
                                                     .ToList(),
                                     Body = body,
                                     Subject = mimeMessage.Subject,
                                     AttachmentMessagePartMetadatas = attachmentPartMetadata
                                 };

        // The factory is called on every launch, so each launch gets its own service instance.
        var composeWindowService = composeWindowServiceFactory();
        // With no account, the context is built but nothing is shown.
        if (mailAccount != null)
        {
            // InvokeAsync is not awaited, so LaunchComposeWindow returns before the window is
            // composed. The lambda captures the finished context and the account.
            dispatcher.InvokeAsync(() =>
            {
                composeWindowService.ComposeNewMail(mailMessageContext, mailAccount.Account, null);
            });
        }
    }

    /// <summary>
    /// Only single quotes at both ends of the display name are trimmed: "'Ann Lee'" becomes "Ann
    /// Lee". A null name stays null.
    /// </summary>
    private static MailMessageSummaryAddress CreateMailMessageSummaryAddress(MailboxAddress mailBox, MailMessageSummaryAddressTypes type)
    {
        return new MailMessageSummaryAddress
               {
                   Type = type,
                   Address = mailBox.Address,
                   Name = mailBox.Name?.Trim('\'')
               };
    }
}
