/*
 * Holds the MIME type, subtype and MimeKit content encoding for inline content;
 * AddInlineAttachmentAsyncCore uses all three when creating and saving the part.
 */
using MimeKit;

namespace OfficeSuite.Mail.Core.MailComposition
{
    public class MailMessagePartFormat
    {
        public MailMessagePartFormat(string mimeType, string mimeSubType, ContentEncoding contentEncoding)
        {
            ContentEncoding = contentEncoding;
            MimeType = mimeType;
            MimeSubType = mimeSubType;
        }

        public ContentEncoding ContentEncoding { get; }

        public string MimeType { get; }

        public string MimeSubType { get; }
    }
}
