/*
 * Loads stored mail messages and their body parts from the account's SQLite-backed storage, first
 * downloading missing content through the mail command executor. LoadAsync and
 * LoadMessagePartAsync fetch what is missing and then read from a fresh database context, so the
 * read sees the downloaded content. Each part's header and body are stored as separate blobs and
 * read back as one chained stream, so MimeKit or the content decoder gets a complete MIME entity.
 * RequiredMessagePartDownload lets callers ask in advance whether opening a message will need a
 * download.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MimeKit;
using MimeKit.Text;
using GalreRex.Framework;
using GalreRex.Mail.Core;
using GalreRex.Mail.Core.Interfaces;
using GalreRex.Mail.Core.ServiceInterfaces;
using GalreRex.Mail.Storage.Data;
using GalreRex.Mail.Storage.Entities;
using GalreRex.Storage.Data;
using GalreRex.Storage.Interfaces;

namespace GalreRex.Mail.Wpf.Core
{
    public class MailMessageLoader : IMailMessageLoader
    {
        private readonly ILogger logger;
        private readonly IMailMessageContentDecoder mailMessageContentDecoder;
        private readonly IDbContextFactory<MailAccountDbContext> accountContextFactory;
        private readonly IMailCommandsExecutor mailCommandExecutor;
        private readonly IMessagePartDataService messagePartDataService;

        public MailMessageLoader(ILogger logger, IMessagePartDataService messagePartDataService, IMailCommandsExecutor mailCommandExecutor, IMailMessageContentDecoder mailMessageContentDecoder, IDbContextFactory<MailAccountDbContext> accountContextFactory)
        {
            this.logger = logger;
            this.mailMessageContentDecoder = mailMessageContentDecoder;
            this.accountContextFactory = accountContextFactory;
            this.mailCommandExecutor = mailCommandExecutor;
            this.messagePartDataService = messagePartDataService;
        }

        /// <summary>
        /// Returns the summary with addresses and bodies, or null when the message is missing or
        /// any step fails. Failures, including download errors, are logged rather than thrown. The
        /// body download finishes before the context is created, so the read sees the new content.
        /// </summary>
        public async Task<MailMessageSummary> LoadAsync(int messageId, CancellationToken cancellationToken = default(CancellationToken))
        {
            MailMessageSummary mailMessage = null;

            try
            {
                await DownloadMessageBodyIfNecessary(messageId, cancellationToken);

                using (var context = accountContextFactory.Create())
                {
                    mailMessage = context.MailMessageSummaries.GetWithAddressesAndBodies(messageId);
                }
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
            }
            return mailMessage;
        }

        /// <summary>
        /// Returns an empty string for a null message or one without a Body; otherwise returns the
        /// body part's content rendered as HTML by ConvertTextPartToHtml.
        /// </summary>
        public string LoadHtmlBody(MailMessageSummary message)
        {
            var htmlContent = string.Empty;
            if (message?.Body != null)
            {
                htmlContent = ConvertTextPartToHtml(message.Body.Id);
            }
            return htmlContent;
        }

        /// <summary>
        /// Returns empty when the part has no stored body content. Otherwise the stored header and
        /// body are parsed as a MimeKit TextPart. Plain and flowed text are converted to HTML, and
        /// any other text subtype, such as HTML, is returned as its decoded text.
        /// </summary>
        private string ConvertTextPartToHtml(int messagePartId)
        {
            var contentHasBody = false;
            string htmlContent = string.Empty;

            using (var context = accountContextFactory.Create())
            {
                contentHasBody = context.ContentHasBody(messagePartId);
            }

            if (contentHasBody)
            {
                using (var context = accountContextFactory.Create())
                {
                    using (ChainedStream chainedStream = new ChainedStream())
                    {
                        using (StreamingContext headerStreamParams =
                            context.MailMessagePartHeaders.GetStreamingContext(messagePartId))
                        {
                            using (
                                StreamingContext bodyStreamParams =
                                    context.MailMessagePartBodies.GetStreamingContext(messagePartId))
                            {
                                using (SQLiteBlobReadonlyStream headerStream = headerStreamParams.GetReadOnlyStream("Content"))
                                {
                                    using (SQLiteBlobReadonlyStream bodyStream = bodyStreamParams.GetReadOnlyStream("Content"))
                                    {
                                        // The header goes first and the body second, which
                                        // rebuilds the part as headers followed by content so
                                        // MimeEntity.Load can parse it.
                                        chainedStream.Add(headerStream, false);
                                        chainedStream.Add(bodyStream, false);

                                        var part = MimeEntity.Load(chainedStream) as TextPart;
                                        htmlContent = part.Text;

                                        if (part.IsPlain || part.IsFlowed)
                                        {
                                            if (part.IsFlowed)
                                            {
                                                // Flowed text is unwrapped into plain lines first. A
                                                // delsp value of yes, matched case-insensitively,
                                                // makes FlowedToText drop the space before each soft
                                                // line break; without the parameter its default is
                                                // kept.
                                                var flowed = new FlowedToText();

                                                if (part.ContentType.Parameters.TryGetValue("delsp",
                                                    out string delsp))
                                                {
                                                    flowed.DeleteSpace = delsp.ToLowerInvariant() == "yes";
                                                }

                                                htmlContent = flowed.Convert(part.Text);
                                            }

                                            // Both plain text and unwrapped flowed text reach this
                                            // point, so the HTML is built from htmlContent and not
                                            // from part.Text.
                                            htmlContent = new TextToHtml().Convert(htmlContent);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return htmlContent;
        }

        /// <summary>
        /// Writes the decoded content of the part with the given Content-ID to outputStream and
        /// returns true, or returns false without writing when no such part exists. Missing content
        /// is downloaded first. Unlike LoadAsync, this method lets any exception reach the caller.
        /// </summary>
        public async Task<bool> LoadMessagePartAsync(int messageId, string cid, Stream outputStream, CancellationToken cancellationToken)
        {
            bool attachmentExists = false;

            var contentPart = messagePartDataService.GetMessagePart(messageId, cid);
            if (contentPart != null)
            {
                if (!messagePartDataService.HasContent(contentPart.Id))
                {
                    await mailCommandExecutor.ExecuteDownloadMessagePartContentAsync(contentPart.Id, cancellationToken);
                }
                
                using (var context = accountContextFactory.Create())
                {
                    using (ChainedStream chainedStream = new ChainedStream())
                    {
                        using (StreamingContext headerStreamParams =
                            context.MailMessagePartHeaders.GetStreamingContext(contentPart.Id))
                        {
                            using (
                                StreamingContext bodyStreamParams =
                                    context.MailMessagePartBodies.GetStreamingContext(contentPart.Id))
                            {
                                SQLiteBlobReadonlyStream headerStream =
                                    headerStreamParams.GetReadOnlyStream("Content");
                                SQLiteBlobReadonlyStream bodyStream = bodyStreamParams.GetReadOnlyStream("Content");

                                // Uses the same header-then-body chaining as
                                // ConvertTextPartToHtml, but hands the stream to the content
                                // decoder instead of MimeKit.
                                chainedStream.Add(headerStream, false);
                                chainedStream.Add(bodyStream, false);
                                mailMessageContentDecoder.DecodeStream(chainedStream, outputStream);

                                attachmentExists = true;
                            }
                        }
                    }
                }
            }
            return attachmentExists;
       }

        /// <summary>
        /// True when the message has an HTML body part without stored content, or a plain-text body
        /// part without stored content. For example, a stored HTML part plus a missing plain part
        /// gives true, although DownloadMessageBodyIfNecessary would download nothing for that
        /// message.
        /// </summary>
        public bool RequiredMessagePartDownload(int messageId)
        {
            bool requiredDownload = false;
            using (var context = accountContextFactory.Create())
            {
                var hasTextPlainBodyPart = context.HasTextPlainBodyPart(messageId);
                requiredDownload = context.HasHtmlBodyPart(messageId) && !context.HasHtmlBodyPartContent(messageId);
                requiredDownload = requiredDownload || (hasTextPlainBodyPart && !context.HasTextPlainBodyPartContent(messageId));
            }
            return requiredDownload;
        }

        /// <summary>
        /// Fetches at most one body part. If the message has an HTML body part, only that part is
        /// considered; the plain-text part is used only when no HTML part exists. Nothing is
        /// downloaded when the chosen kind already has content.
        /// </summary>
        private async Task DownloadMessageBodyIfNecessary(int messageId, CancellationToken cancellationToken)
        {
            using (var storageContext = accountContextFactory.Create())
            {
                if (storageContext.HasHtmlBodyPart(messageId))
                {
                    if (!storageContext.HasHtmlBodyPartContent(messageId))
                    {
                        logger.Log(LogType.Overview, $"DownloadMessageBodyIfNecessary: download started {messageId}");

                        // Downloads the first part of the message with media type text/html; if
                        // none is found, only the start and end log lines are written.
                        var messagePart = storageContext.MailMessageParts.Where(msgPart => 
                                msgPart.SummaryId == messageId &&
                                msgPart.ContentMediaType == "text" &&
                                msgPart.ContentMediaSubType == "html")
                            .FirstOrDefault();

                        if (messagePart != null)
                        {
                            await DownloadBodyPart(messagePart.Id, cancellationToken);
                        }

                        logger.Log(LogType.Overview, $"DownloadMessageBodyIfNecessary: download completed {messageId}");
                    }
                }
                else if (storageContext.HasTextPlainBodyPart(messageId) && !storageContext.HasTextPlainBodyPartContent(messageId))
                {
                    logger.Log(LogType.Overview, $"DownloadMessageBodyIfNecessary: download started {messageId}");

                    // Same lookup for text/plain, reached only for messages with no HTML body
                    // part.
                    var messagePart = storageContext.MailMessageParts.Where(msgPart => 
                            msgPart.SummaryId == messageId &&
                            msgPart.ContentMediaType == "text" &&
                            msgPart.ContentMediaSubType == "plain")
                        .FirstOrDefault();

                    if (messagePart != null)
                    {
                        await DownloadBodyPart(messagePart.Id, cancellationToken);
                    }

                    logger.Log(LogType.Overview, $"DownloadMessageBodyIfNecessary: download completed {messageId}");
                }
            }
        }

        /// <summary>
        /// Only ObjectDisposedException is logged and absorbed here, so loading goes on to read
        /// whatever is stored. Cancellation and other errors propagate to LoadAsync, which logs
        /// them and returns null.
        /// </summary>
        private async Task DownloadBodyPart(int bodyPartId, CancellationToken cancellationToken)
        {
            try
            {
                await mailCommandExecutor.ExecuteDownloadMessagePartContentAsync(bodyPartId, cancellationToken);
            }
            catch (ObjectDisposedException ex)
            {
                logger.LogException(ex);
            }
        }
    }
}
