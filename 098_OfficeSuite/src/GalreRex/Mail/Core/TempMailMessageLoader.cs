/*
 * Reads stored mail messages and their MIME parts back out of a temporary database. LoadAsync
 * returns a message summary. LoadHtmlBody takes that summary's body part id, rebuilds the part by
 * joining its stored header and content streams, and has MimeKit parse the result, turning plain
 * or flowed text into HTML. LoadMessagePartAsync finds a part by message id and content id,
 * rebuilds it the same way and passes it to the content decoder, which writes into the caller's
 * stream. Each step opens its own short-lived database context from the factory.
 */
using MimeKit;
using MimeKit.Text;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Extensions;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Mail.Common.Messages;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Core
{
    public class TempMailMessageLoader : ITempMailMessageLoader, IMailMessageLoader
    {
        private readonly ILogger logger;
        private readonly IMailMessageContentDecoder mailMessageContentDecoder;
        private readonly OfficeSuite.Storage.Interfaces.IDbContextFactory<TempDbContext> tempDbContextFactory;

        public TempMailMessageLoader(ILogger logger, IMailMessageContentDecoder mailMessageContentDecoder,
            OfficeSuite.Storage.Interfaces.IDbContextFactory<TempDbContext> tempDbContextFactory)
        {
            this.logger = logger;
            this.mailMessageContentDecoder = mailMessageContentDecoder;
            this.tempDbContextFactory = tempDbContextFactory;
        }

        /// <summary>
        /// Any exception during the lookup is logged and swallowed, so callers get null and must
        /// handle that case.
        /// </summary>
        public async Task<MailMessageSummary> LoadAsync(int messageId, CancellationToken cancellationToken = default)
        {
            MailMessageSummary mailMessage = null;

            try
            {
                using (var db = tempDbContextFactory.Create())
                {
                    mailMessage = db.TempMailMessageSummaries.GetWithAddressesAndBodies(messageId);
                }
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
            }
            return mailMessage;
        }

        /// <summary>
        /// A null message or a message with no Body gives an empty string rather than an exception.
        /// </summary>
        public string LoadHtmlBody(MailMessageSummary message)
        {
            var html = string.Empty;

            if (message?.Body != null)
            {
                html = this.ConvertTextPartToHtml(message.Body.Id);
            }
            return html;
        }

        /// <summary>
        /// Returns the part's text as HTML. Plain and flowed text are converted, other text
        /// subtypes such as HTML are returned as their decoded text, and a part that is not a
        /// single text part gives an empty string.
        /// </summary>
        private string ConvertTextPartToHtml(int messagePartId)
        {
            var body = string.Empty;

            bool hasPartBody;

            // A separate check first, so a part with no stored body returns empty without opening
            // any streams.
            using (var db = tempDbContextFactory.Create())
            {
                hasPartBody = db.ContentHasBody(messagePartId);
            }

            if (hasPartBody)
            {
                using (var db = tempDbContextFactory.Create())
                {
                    using (var chainedStream = new ChainedStream())
                    {
                        using (var header = db.TempMailMessagePartHeaders.GetStreamingContext(messagePartId))
                        {
                            using (var content = db.TempMailMessagePartBodies.GetStreamingContext(messagePartId))
                            {
                                using (var ras1 = header.GetReadOnlyStream("Content"))
                                {
                                    using (var ras2 = content.GetReadOnlyStream("Content"))
                                    {
                                        // Header first, then content: together they form one MIME
                                        // entity, headers followed by body, which is what
                                        // MimeEntity.Load expects. Reversed, the body would be
                                        // read as headers.
                                        chainedStream.Add(ras1, false);
                                        chainedStream.Add(ras2, false);

                                        if (MimeEntity.Load(chainedStream) is TextPart text)
                                        {
                                            body = text.Text;

                                            // Flowed text is first unwrapped into ordinary lines,
                                            // so the HTML conversion sees joined paragraphs
                                            // instead of soft line breaks.
                                            if (text.IsPlain || text.IsFlowed)
                                            {
                                                if (text.IsFlowed)
                                                {
                                                    var converter = new FlowedToText();

                                                    // The delsp parameter decides whether the space
                                                    // before a soft break is dropped when lines are
                                                    // joined. For example, "DelSp=Yes" lowercases to
                                                    // "yes" and sets DeleteSpace to true; if the
                                                    // parameter is absent, the converter's default
                                                    // applies.
                                                    if (text.ContentType.Parameters.TryGetValue("delsp", out var v))
                                                    {
                                                        converter.DeleteSpace = v.ToLowerInvariant() == "yes";
                                                    }

                                                    body = converter.Convert(text.Text);
                                                }

                                                body = new TextToHtml().Convert(body);
                                            }
                                        }

                                        // Returning from inside the using blocks still disposes
                                        // every stream and context, innermost first.
                                        return body;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return body;
        }

        public async Task<bool> LoadMessagePartAsync(int messageId, string cid, Stream outputStream, CancellationToken cancellationToken)
        {
            bool result = false;

            MailMessagePart part;

            using (var db = tempDbContextFactory.Create())
            {
                // The part is matched on both the message's summary id and the content id; if more
                // than one part matches, SingleOrDefault throws.
                part = db.TempMailMessageParts.Where(m => m.SummaryId == messageId && m.ContentId == cid).SingleOrDefault();
            }

            if (part != null)
            {
                using (var db = tempDbContextFactory.Create())
                {
                    using (var chainedStream = new ChainedStream())
                    {
                        using (var header = db.TempMailMessagePartHeaders.GetStreamingContext(part.Id))
                        {
                            using (var content = db.TempMailMessagePartBodies.GetStreamingContext(part.Id))
                            {
                                var ras1 = header.GetReadOnlyStream("Content");
                                var ras2 = content.GetReadOnlyStream("Content");

                                chainedStream.Add(ras1, false);
                                chainedStream.Add(ras2, false);

                                // The decoder receives the whole rebuilt entity, headers included,
                                // and writes into the caller's stream. The method returns true
                                // once this call completes, and false only when no part matched.
                                mailMessageContentDecoder.DecodeStream(chainedStream, outputStream);
                                result = true;
                                return result;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reports false for every message id.
        /// </summary>
        public bool RequiredMessagePartDownload(int messageId)
        {
            return false;
        }
    }
}
