/*
 * Models the MIME parts of an email. A base class holds the type, subtype, file name, content
 * stream and encoding details, and subclasses fix or require what sets them apart: the
 * text/calendar type, a calendar method or a content id.
 */
using System.IO;
using System.Text;

namespace OfficeSuite.Organizer.Core
{
    public abstract class EmailPart
    {
        protected EmailPart(string mimeType, string mimeSubType)
        {
            MimeType = mimeType;
            MimeSubType = mimeSubType;
        }

        public string MimeType { get; }

        public string MimeSubType { get; }

        public string FileName { get; set; }

        public Stream Content { get; set; }

        public Encoding Charset { get; set; }

        public string ContentId { get; set; }

        public string ContentTransferEncoding { get; set; }
    }

    public class EmailAttachment : EmailPart
    {
        public EmailAttachment(string mimeType, string mimeSubType, string fileName = null) : base(mimeType, mimeSubType)
        {
            FileName = fileName;
        }
    }

    public class CalendarAttachment : EmailAttachment
    {
        /// <summary>
        /// A text/calendar attachment that starts with no file name.
        /// </summary>
        public CalendarAttachment() : base("text", "calendar", null)
        {
        }
    }

    public class CalendarPart : EmailPart
    {
        /// <summary>
        /// An empty method is rejected like null, with ArgumentNullException. The transfer encoding
        /// is fixed to 7bit and the file name is cleared.
        /// </summary>
        public CalendarPart(string method) : base("text", "calendar")
        {
            if (string.IsNullOrEmpty(method))
                throw new System.ArgumentNullException(nameof(method));
            ContentTransferEncoding = "7bit";
            FileName = null;
            Method = method;
        }

        public string Method { get; }

        public bool SkipAttachmentPart { get; set; }
    }

    public class EmailInlineContent : EmailPart
    {
        /// <summary>
        /// The content id lets the message body refer to this part, as MIME cid references do.
        /// </summary>
        public EmailInlineContent(string mimeType, string mimeSubType, string contentId) : base(mimeType, mimeSubType)
        {
            ContentId = contentId;
        }
    }
}
