/*
 * Loads a stored mail message for display, first downloading the body content from the server when
 * the local store has a body part but no content for it. Every database access opens its own
 * context from the factory and disposes it right away. A part's headers and body are stored apart,
 * so they are joined in a ChainedStream, headers first, to be read as one MIME entity. That entity
 * is either rendered as HTML for the message body or, for a part found by content id, decoded into
 * a caller's stream. RequiredMessagePartDownload checks the same missing-content conditions but
 * downloads nothing.
 */
using MimeKit;
using System;
using System.Threading;
using System.Threading.Tasks;
using MimeKit.Text;
using GalreRex.Framework;
using GalreRex.Mail.Core;
using GalreRex.Mail.Core.Interfaces;
using GalreRex.Mail.Core.ServiceInterfaces;
using GalreRex.Mail.Storage.Data;
using GalreRex.Mail.Storage.Entities;
using GalreRex.Storage.Interfaces;
using GalreRex.Storage.Data;
using GalreRex.Storage.Extensions;
using System.IO;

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
        /// Any missing body is downloaded before the summary is read, so the returned summary
        /// reflects stored content. Any exception, including cancellation, is logged and turned
        /// into a null result instead of being thrown to the caller.
        /// </summary>
        public async Task<MailMessageSummary> LoadAsync(int messageId, CancellationToken cancellationToken = default)
        {
            MailMessageSummary mailMessage = null;

            try
            {
                await this.DownloadMessageBodyIfNecessary(messageId, cancellationToken);
                using (var storageContext = accountContextFactory.Create())
                {
                    mailMessage = storageContext.MailMessageSummaries.GetWithAddressesAndBodies(messageId);
                }
            }
            catch (Exception e)
            {
                logger.LogException(e);
            }

            return mailMessage;
        }

        /// <summary>
        /// Returns an empty string for a null message or a message without a Body; otherwise the
        /// body part is converted by its Id.
        /// </summary>
        public string LoadHtmlBody(MailMessageSummary message)
        {
            var body = string.Empty;

            if (message?.Body != null)
            {
                body = ConvertTextPartToHtml(message.Body.Id);
            }

            return body;
        }

        /// <summary>
        /// Looks for stored content in a separate short-lived context first and returns an empty
        /// string if there is none. HTML parts return their decoded text unchanged. Plain and
        /// flowed text are turned into HTML.
        /// </summary>
        private string ConvertTextPartToHtml(int messagePartId)
        {
            bool hasBodyContent;
            var htmlText = string.Empty;

            using (var storageContext = accountContextFactory.Create())
            {
                hasBodyContent = storageContext.ContentHasBody(messagePartId);
            }

            if(hasBodyContent)
            {
                using (var storageContext = accountContextFactory.Create())
                {
                    using (var chainedStream = new ChainedStream())
                    {
                        using (var headerContext = storageContext.MailMessagePartHeaders.GetStreamingContext(messagePartId))
                        using (var contentContext = storageContext.MailMessagePartBodies.GetStreamingContext(messagePartId))
                        using (var headerStream = headerContext.GetReadOnlyStream(nameof(GalreRex.Mail.Storage.Entities.MailMessagePartBody.Content)))
                        using (var contentStream = contentContext.GetReadOnlyStream(nameof(GalreRex.Mail.Storage.Entities.MailMessagePartBody.Content)))
                        {
                            // Headers must come before content so that MimeEntity.Load sees a
                            // complete entity, with its headers followed by its body.
                            chainedStream.Add(headerStream, false);
                            chainedStream.Add(contentStream, false);

                            var textPart = MimeEntity.Load(chainedStream) as TextPart;
                            htmlText = textPart.Text;
                            if (textPart.IsPlain || textPart.IsFlowed)
                            {
                                // Flowed text (format=flowed) is first unwrapped into ordinary
                                // lines, and only then converted to HTML.
                                if (textPart.IsFlowed)
                                {
                                    var converter = new FlowedToText();

                                    // With delsp=yes, the space before each soft line break is
                                    // dropped when lines are joined. Without the parameter, the
                                    // converter keeps its default.
                                    if (textPart.ContentType.Parameters.TryGetValue("delsp", out string parameterValue))
                                    {
                                        // Lowercasing makes the match case-insensitive, so "YES"
                                        // and "Yes" both enable space deletion.
                                        converter.DeleteSpace = parameterValue.ToLowerInvariant() == "yes";
                                    }

                                    htmlText = converter.Convert(textPart.Text);
                                }

                                // Both plain text and unwrapped flowed text reach this step, so
                                // every non-HTML body comes out as HTML.
                                htmlText = new TextToHtml().Convert(htmlText);
                            }
                        }
                    }
                }
            }

            return htmlText;

        }

        /// <summary>
        /// Returns false only when no part matches the message id and content id. Content that is
        /// not yet stored is downloaded before decoding. Unlike LoadAsync, exceptions from the
        /// download or the decoder reach the caller.
        /// </summary>
        public async Task<bool> LoadMessagePartAsync(int messageId, string cid, Stream outputStream, CancellationToken cancellationToken)
        {
            var hasData = false;
            var messagePart = messagePartDataService.GetMessagePart(messageId, cid);
            if (messagePart != null)
            {
                if (!messagePartDataService.HasContent(messagePart.Id))
                {
                    await mailCommandExecutor.ExecuteDownloadMessagePartContentAsync(messagePart.Id, cancellationToken);
                }

                using (var storageContext = accountContextFactory.Create())
                {
                    using (var chainedStream = new ChainedStream())
                    {
                        using (var headerContext = storageContext.MailMessagePartHeaders.GetStreamingContext(messagePart.Id))
                        using (var contentContext = storageContext.MailMessagePartBodies.GetStreamingContext(messagePart.Id))
                        {
                            var headerStream = headerContext.GetReadOnlyStream(nameof(GalreRex.Mail.Storage.Entities.MailMessagePartBody.Content));
                            var contentStream = contentContext.GetReadOnlyStream(nameof(GalreRex.Mail.Storage.Entities.MailMessagePartBody.Content));

                            chainedStream.Add(headerStream, false);
                            chainedStream.Add(contentStream, false);

                            mailMessageContentDecoder.DecodeStream(chainedStream, outputStream);
                            // True means the decoder returned without throwing, not that it wrote
                            // any bytes.
                            hasData = true;
                        }
                    }
                }
            }

            return hasData;
        }

        /// <summary>
        /// The two body kinds are checked independently. For example, a message whose HTML content
        /// is stored but whose plain part has no content still returns true.
        /// </summary>
        public bool RequiredMessagePartDownload(int messageId)
        {
            var mustDownload = false;

            using (var context = accountContextFactory.Create())
            {
                var hasTextBody = context.HasTextPlainBodyPart(messageId);
                // True only if an HTML part exists and its content is missing.
                mustDownload = context.HasHtmlBodyPart(messageId) && !context.HasHtmlBodyPartContent(messageId);
                // The plain-text check is ORed in, so a missing plain body alone is enough to
                // require a download.
                mustDownload = mustDownload || (hasTextBody && !context.HasTextPlainBodyPartContent(messageId));
            }

            return mustDownload;
        }

        /// <summary>
        /// The HTML body is preferred. When an HTML part exists, the plain part is never checked or
        /// downloaded, even if its content is missing.
        /// </summary>
        private async Task DownloadMessageBodyIfNecessary(int messageId, CancellationToken cancellationToken)
        {
            using (var storageContext = accountContextFactory.Create())
            {
                if (storageContext.HasHtmlBodyPart(messageId))
                {
                    if (!storageContext.HasHtmlBodyPartContent(messageId))
                    {
                        logger.Log(LogType.Info, $"DownloadMessageBodyIfNecessary: download started {messageId}");
                        // Takes the first text/html part of the message. If the query finds none,
                        // nothing is downloaded, but the completion message is still logged.
                        GalreRex.Mail.Storage.Entities.MailMessagePart messagePart = storageContext.MailMessageParts.Where(msgPart => msgPart.SummaryId == messageId && msgPart.ContentMediaType == "text" && msgPart.ContentMediaSubType == "html").FirstOrDefault();

                        if(messagePart != null)
                        {
                            await DownloadBodyPart(messagePart.Id, cancellationToken);
                        }
                        
                        logger.Log(LogType.Info, $"DownloadMessageBodyIfNecessary: download completed {messageId}");
                        // Leaves the method after the HTML branch; nothing else runs either way.
                        return;
                    }
                }
                else if (storageContext.HasTextPlainBodyPart(messageId))
                {
                    if (!storageContext.HasTextPlainBodyPartContent(messageId))
                    {
                        logger.Log(LogType.Info, $"DownloadMessageBodyIfNecessary: download started {messageId}");
                        // Same lookup as the HTML branch, but for the first text/plain part.
                        GalreRex.Mail.Storage.Entities.MailMessagePart messagePart = storageContext.MailMessageParts.Where(msgPart => msgPart.SummaryId == messageId && msgPart.ContentMediaType == "text" && msgPart.ContentMediaSubType == "plain").FirstOrDefault();

                        if (messagePart != null)
                        {
                            await DownloadBodyPart(messagePart.Id, cancellationToken);
                        }

                        logger.Log(LogType.Info, $"DownloadMessageBodyIfNecessary: download completed {messageId}");
                    }
                }
            }
        }

        /// <summary>
        /// Only ObjectDisposedException is logged and swallowed here. Other failures, cancellation
        /// among them, propagate to LoadAsync, which logs them.
        /// </summary>
        private async Task DownloadBodyPart(int bodyPartId, CancellationToken cancellationToken)
        {
            try
            {
                await mailCommandExecutor.ExecuteDownloadMessagePartContentAsync(bodyPartId, cancellationToken);
            }
            catch (ObjectDisposedException ootdex)
            {
                logger.LogException(ootdex);
            }
        }
    }
}
