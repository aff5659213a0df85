/*
 * Assembles the MIME body tree for an outgoing message from text, HTML, linked resources,
 * attachments and two optional calendar parts. Callers set the properties and then call
 * ToMessageBody to get the resulting entity.
 */
using MimeKit;

namespace OfficeSuite.Mail.Core.Mime;

public class TrueBodyBuilder
{
    public TrueBodyBuilder()
    {
        // Passing true marks these as linked resources, which are placed next to the HTML inside
        // multipart/related.
        LinkedResources = new AttachmentCollection(true);
        Attachments = new AttachmentCollection();
    }

    public AttachmentCollection Attachments { get; private set; }

    public AttachmentCollection LinkedResources { get; private set; }

    public string TextBody { get; set; }

    public string HtmlBody { get; set; }
    public MimePart CalendarTextPart { get; set; }
    public MimePart CalendarAttachmentPart { get; set; }

    public MimeEntity ToMessageBody()
    {
        MultipartAlternative alternative = null;
        MimeEntity body = null;

        if (TextBody != null)
        {
            var text = new TextPart("plain")
            {
                Text = TextBody
            };

            // An alternative exists only when a text body exists; for example, text plus HTML plus
            // a calendar part gives multipart/alternative holding text, then HTML, then
            // CalendarTextPart.
            if (!String.IsNullOrEmpty(HtmlBody) || CalendarTextPart != null)
            {
                alternative = new MultipartAlternative();
                alternative.Add(text);
                body = alternative;
            }
            else
            {
                body = text;
            }
        }

        // An empty but non-null HtmlBody still produces an HTML part, which becomes the body only
        // when no text body exists.
        if (HtmlBody != null)
        {
            var html = new TextPart("html");
            // The HTML part gets a newly generated ASCII-only Content-Id.
            html.ContentId = SafeMessageId.Generate();

            html.Text = HtmlBody;

            MimeEntity entity;

            // With linked resources the HTML becomes the root of a multipart/related, and the
            // resources follow it in collection order.
            if (LinkedResources.Count > 0)
            {
                var related = new MultipartRelated
                {
                    Root = html
                };

                foreach (var resource in LinkedResources)
                {
                    related.Add(resource);
                }

                entity = related;
            }
            else
            {
                entity = html;
            }

            if (alternative != null)
            {
                alternative.Add(entity);
            }
            else if (body == null)
            {
                body = entity;
            }
        }

        // Adding Calendar part
        if (alternative != null && CalendarTextPart != null)
        {
            // CalendarTextPart is dropped whenever TextBody is null, since only then is there no
            // alternative to hold it.
            alternative.Add(CalendarTextPart);
        }
        
        // If we have any attachments, we need to wrap everything in a multipart/mixed.
        if (Attachments.Count > 0 || CalendarAttachmentPart != null)
        {
            // The body goes first, then the attachments, then the calendar attachment; the body is
            // left out when neither text nor HTML was set.
            var mixed = new Multipart("mixed");

            if (body != null)
            {
                mixed.Add(body);
            }

            foreach (var attachment in Attachments)
            {
                mixed.Add(attachment);
            }

            if (CalendarAttachmentPart != null)
            {
                mixed.Add(CalendarAttachmentPart);
            }

            body = mixed;
        }

        // With no text, no HTML and no attachments, an empty text/plain part is returned rather
        // than null.
        return body ?? new TextPart("plain")
        {
            Text = string.Empty
        };
    }
}
