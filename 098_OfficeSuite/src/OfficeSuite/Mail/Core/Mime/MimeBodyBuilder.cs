/*
 * Assembles a message body from the text bodies, linked resources and attachments supplied by an
 * IMimeEntityData. Bodies are first ordered plain text, HTML, calendar; several become a
 * multipart/alternative in that order, and a single one is used directly. An HTML body gets a new
 * Content-Id and, when linked resources exist, becomes the root of a multipart/related holding
 * them. Attachments wrap the result in a multipart/mixed with the body first.
 */
using MimeKit;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Mail.Core.Mime
{
    public class MimeBodyBuilder
    {
        private readonly IMimeEntityData mailDataProvider;

        public MimeBodyBuilder(IMimeEntityData mailDataProvider)
        {
            this.mailDataProvider = mailDataProvider;
        }

        private MimeEntity BuildHtmlPart(TextPart htmlPart)
        {
            MimeEntity mimeEntity = htmlPart;

            htmlPart.ContentId = SafeMessageId.Generate();
            if (mailDataProvider.LinkedResources.Count() > 0)
            {
                var multipartRelated = new MultipartRelated { Root = htmlPart };

                foreach (MimeEntity linkedResource in mailDataProvider.LinkedResources)
                    multipartRelated.Add(linkedResource);

                mimeEntity = multipartRelated;
            }

            return mimeEntity;
        }

        /// <summary>
        /// Any body that is not text/plain, text/html or text/calendar throws
        /// NotSupportedException. The result is built with ToList so the Count and First calls in
        /// Build don't rerun the filters.
        /// </summary>
        private IEnumerable<TextPart> GetBodiesByPreference(IEnumerable<TextPart> bodies)
        {
            var plainTextBodies = bodies.Where(x => x.ContentType?.MimeType == "text/plain");
            var htmlBodies = bodies.Where(x => x.ContentType?.MimeType == "text/html");
            var calendars = bodies.Where(x => x.ContentType?.MimeType == "text/calendar");

            if (bodies.Except(plainTextBodies).Except(htmlBodies).Except(calendars).Any())
            {
                throw new System.NotSupportedException("Unsupported text body types found. " +
                    "When adding new types of text bodies, they must be ordered by preference.");
            }

            return plainTextBodies.Union(htmlBodies).Union(calendars).ToList();
        }

        public MimeEntity Build()
        {
            MimeEntity root = null;

            var orderedByPreferenceBodies = GetBodiesByPreference(mailDataProvider.Bodies);
            // In multipart/alternative the last part is the one a reader prefers, so plain text
            // comes first and calendar last.
            if (orderedByPreferenceBodies.Count() > 1)
            {
                var alternative = new MultipartAlternative();
                foreach (var body in orderedByPreferenceBodies)
                {
                    if (body.IsHtml)
                    {
                        alternative.Add(BuildHtmlPart(body));
                    }
                    else
                    {
                        alternative.Add(body);
                    }
                }
                root = alternative;
            }
            else if (orderedByPreferenceBodies.Count() == 1)
            {
                var body = orderedByPreferenceBodies.First();
                if (body.IsHtml)
                {
                    root = BuildHtmlPart(body);
                }
                else
                {
                    root = body;
                }
            }

            if (mailDataProvider.Attachments.Count() > 0)
            {
                var multipart = new Multipart("mixed");

                if (root != null)
                    multipart.Add(root);

                foreach (var attachment in mailDataProvider.Attachments)
                    multipart.Add(attachment);

                root = multipart;
            }

            // With no bodies and no attachments an empty text/plain part is returned, so the
            // result is never null.
            return root ?? new TextPart("plain") { Text = string.Empty };
        }
    }
}
