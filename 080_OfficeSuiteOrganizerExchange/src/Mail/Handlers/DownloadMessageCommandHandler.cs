/*
 * Writes the server copy of one cached message to a file in MIME form. Execute finds the message
 * summary by MessageId, binds the Exchange item by its RemoteId and reads only its item class to
 * choose a path. For most items it writes the server-supplied MIME bytes unchanged. For the item
 * class ExchangeHelper marks as unsupported iCal, it rebuilds the message from the transport
 * headers, body and attachments with MimeBodyBuilder. Nothing is done if cancellation was already
 * requested or the summary has no remote id, and an existing target file raises IOException.
 */
using System.Threading.Tasks;
using Microsoft.Exchange.WebServices.Data;
using MimeKit;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Exchange.Dispatching;
using OfficeSuite.Organizer.Exchange.Helpers;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Mail.Core.Mime;
using Task = System.Threading.Tasks.Task;

namespace OfficeSuite.Organizer.Exchange.Mail.Handlers;

/// <summary>
/// Unlike the folder handlers this one implements ICommandHandler directly and needs a factory that
/// turns an EmailMessage into the data MimeBodyBuilder consumes.
/// </summary>
internal class DownloadMessageCommandHandler :
    ICommandHandler<DownloadMessageCommand, ExchangeCommandExecutionContext>
{
    private readonly ILogger logger;
    private readonly IMailAccountDbContext mailAccountDbContext;
    private readonly Func<EmailMessage, IMimeEntityData> mimeEntityDataFactory;

    public DownloadMessageCommandHandler(ILogger logger, 
        IMailAccountDbContext mailAccountDbContext,
        Func<EmailMessage, IMimeEntityData> mimeEntityDataFactory)
    {
        this.logger = logger;
        this.mailAccountDbContext = mailAccountDbContext;
        this.mimeEntityDataFactory = mimeEntityDataFactory;
    }

    public Task Execute(DownloadMessageCommand command, ExchangeCommandExecutionContext context, 
        CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        logger.LogInfo("DownloadMessageCommand: executing...");
        if (!gracefulCancellationToken.IsCancellationRequested)
        {
            // The command's id is cast to ulong to match the key type of the summary store.
            var cachedMessageSummary = mailAccountDbContext.MailMessageSummaries.Find((ulong)command.MessageId);

            if ((cachedMessageSummary != null) &&
                !String.IsNullOrEmpty(cachedMessageSummary.RemoteId))
            {
                // The existence check runs before any server call, so a name clash fails fast
                // without network traffic.
                if (File.Exists(command.FilePath))
                    throw new IOException("File with name "+ command.FilePath + " already exists");
                
                // Binding with only ItemClass keeps the first request small; the heavier
                // properties are loaded once the branch is known.
                var exchangeMessage = EmailMessage.Bind(context.ExchangeService, 
                    new ItemId(cachedMessageSummary.RemoteId), 
                    new PropertySet(ItemSchema.ItemClass),
                    gracefulCancellationToken);

                // For ordinary items the server's MimeContent is the complete message, so its
                // bytes are copied straight to the file.
                if (exchangeMessage != null && exchangeMessage.ItemClass != ExchangeHelper.MailMessageNotSupportedICalItemClass)
                {
                    exchangeMessage.Load(new PropertySet(ItemSchema.MimeContent), gracefulCancellationToken);
                    using (var outputStream = File.OpenWrite(command.FilePath))
                    {
                        outputStream.Write(exchangeMessage.MimeContent.Content, 0, exchangeMessage.MimeContent.Content.Length);
                    }
                }
                else if (exchangeMessage != null && exchangeMessage.ItemClass == ExchangeHelper.MailMessageNotSupportedICalItemClass)
                {
                    // The unsupported iCal class is instead rebuilt from parts: body, text body,
                    // attachment list and the raw transport headers.
                    exchangeMessage.Load(new PropertySet(ItemSchema.Body, ItemSchema.TextBody,
                        ItemSchema.Attachments,
                        ExchangeHelper.PR_TRANSPORT_MESSAGE_HEADERS),
                        gracefulCancellationToken);
                    // Item attachments, such as embedded messages, are fetched with their
                    // MimeContent so they can be serialized into the rebuilt message.
                    var itemAttachments = exchangeMessage.Attachments.Where(a => a is ItemAttachment);
                    if (itemAttachments.Any())
                    {
                        context.ExchangeService.GetAttachments(
                            itemAttachments.ToArray(),
                            null,
                            new PropertyDefinitionBase[] { ItemSchema.MimeContent },
                            gracefulCancellationToken);
                    }
                    // File attachments are fetched with no extra properties, which loads their
                    // default content.
                    var fileAttachments = exchangeMessage.Attachments.Where(a => !(a is ItemAttachment));
                    if (fileAttachments.Any())
                    {
                        context.ExchangeService.GetAttachments(
                            fileAttachments.ToArray(),
                            null,
                            null,
                            gracefulCancellationToken);
                    }
                    MimeMessage mime;
                    // When transport headers exist they are parsed as a MIME message so the output
                    // keeps the original headers; otherwise an empty message is used.
                    if (exchangeMessage.TryGetProperty<string>(
                            ExchangeHelper.PR_TRANSPORT_MESSAGE_HEADERS,
                            out string pTransportMessageHeaders))
                    {
                        mime = MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(pTransportMessageHeaders)));
                    }
                    else
                    {
                        mime = new MimeMessage();
                    }
                    MimeBodyBuilder mimeBodyBuilder = new MimeBodyBuilder(mimeEntityDataFactory(exchangeMessage));
                    // The built body replaces whatever body the header parse produced, so only
                    // headers come from the transport text.
                    mime.Body = mimeBodyBuilder.Build();
                    using (var outputStream = File.OpenWrite(command.FilePath))
                    {
                        mime.WriteTo(outputStream, gracefulCancellationToken);
                    }
                }
            }
        }
        // Every step is synchronous; server and file errors propagate directly from Execute.
        return Task.CompletedTask;
    }
}
