using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AngleSharp.Dom;
using AngleSharp.Html.Parser;
using MimeKit;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Mime;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Core.Enums;

namespace OfficeSuite.Mail.Core
{
    /// <summary>
    /// Reads a message for display from the account's store, first downloading from the server the
    /// content of a body or part that is stored without it.
    /// </summary>
    internal class MailMessageLoader : IMailMessageLoader
    {
        private readonly ILogger logger;
        private readonly IMailMessageDataService mailMessageDataService;
        private readonly IMessagePartDataService messagePartDataService;
        private readonly IMailMessagePartDownloader mailMessagePartDownloader;
        private readonly ITextPartToHtmlConverter textPartToHtmlConverter;

        public MailMessageLoader(ILogger logger, IMailMessageDataService mailMessageDataService, IMessagePartDataService messagePartDataService,
            IMailMessagePartDownloader mailMessagePartDownloader, ITextPartToHtmlConverter textPartToHtmlConverter)
        {
            this.logger = logger;
            this.mailMessageDataService = mailMessageDataService;
            this.messagePartDataService = messagePartDataService;
            this.mailMessagePartDownloader = mailMessagePartDownloader;
            this.textPartToHtmlConverter = textPartToHtmlConverter;
        }

        /// <summary>
        /// Null when no message has the id, or when the download or the read fails (logged).
        /// </summary>
        public async Task<MailMessageSummary> LoadAsync(ulong messageId, CancellationToken cancellationToken = default)
        {
            try
            {
                var message = mailMessageDataService.GetWithAddressesAndBodies(messageId);
                var body = message?.Body;
                if (body != null && !messagePartDataService.HasContent(body.Id))
                {
                    await mailMessagePartDownloader.DownloadMessagePartContentAsync(body.Id, ExecutionPriority.Foreground, cancellationToken);
                    message = mailMessageDataService.GetWithAddressesAndBodies(messageId);
                }

                return message;
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
                return null;
            }
        }

        public MailMessagePart GetMessagePart(ulong messageId, string cid) => messagePartDataService.GetMessagePart(messageId, cid);

        public async Task<bool> LoadMessagePartAsync(MailMessagePart messagePart, Stream outputStream, CancellationToken cancellationToken)
        {
            try
            {
                if (!messagePartDataService.HasContent(messagePart.Id))
                {
                    await mailMessagePartDownloader.DownloadMessagePartContentAsync(messagePart.Id, ExecutionPriority.Foreground, cancellationToken);
                }

                cancellationToken.ThrowIfCancellationRequested();
                await messagePartDataService.WriteContentAsync(messagePart.Id, outputStream);
                return true;
            }
            catch (OperationCanceledException)
            {
                return false;
            }
        }

        /// <summary>
        /// The body as HTML: an HTML body as it is, a plain or flowed one converted.
        /// </summary>
        public string LoadHtmlBody(MailMessageSummary message)
        {
            var body = message?.Body;
            if (body == null)
            {
                return null;
            }

            var (header, content) = messagePartDataService.GetPartHeaderAndBody(body.Id);
            if (header?.Content == null)
            {
                return null;
            }

            using (var stream = new MemoryStream())
            {
                stream.Write(header.Content, 0, header.Content.Length);
                if (content?.Content != null)
                {
                    stream.Write(content.Content, 0, content.Content.Length);
                }

                stream.Position = 0;
                return MimeEntity.Load(stream) is TextPart textPart ? textPartToHtmlConverter.ConvertToHtml(textPart) : null;
            }
        }

        /// <summary>
        /// The text nodes of the HTML body, one a line, as they go to the translator.
        /// </summary>
        public string LoadTranslatedHtmlBody(MailMessageSummary message)
        {
            try
            {
                var html = LoadHtmlBody(message);
                if (html == null)
                {
                    return null;
                }

                var document = new HtmlParser().ParseDocument(html);
                var texts = document.Body?.Descendants().OfType<IText>()
                    .Where(node => node.ParentElement?.LocalName != "script" && node.ParentElement?.LocalName != "style")
                    .Select(node => node.Data.Trim())
                    .Where(text => text.Length > 0);

                return texts == null ? string.Empty : string.Join("\n", texts);
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
                return null;
            }
        }
    }
}
