/*
 * Wraps a stored MailMessagePart with the IMAP fetch section names for its headers and body, plus
 * a flag saying whether its body should be downloaded. The part can be built from a MailKit
 * BodyPart, from a MimeKit entity with an explicit part name, or from an existing stored part.
 * Each constructor derives DownloadBody from the media type through one shared rule. HeaderQuery
 * and BodyQuery are computed from the part name each time they are read.
 */
using MailKit;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;
using System;

namespace OfficeSuite.Mail.Core
{
    public class MailMessagePartMetadata
    {
        private readonly BodyPart bodyPart;
        private readonly MimeKit.MimeEntity mimeEntity;
        private string headerQuery;

        public MailMessagePartMetadata(BodyPart bodyPart, string headerQuery)
        {
            this.MessagePart = BaseEntityFactory.CreateMessagePart(bodyPart);
            this.bodyPart = bodyPart;
            this.headerQuery = headerQuery;
            this.SetDownloadBody(bodyPart);
        }

        public MailMessagePartMetadata(MimeKit.MimeEntity mimeEntity, string partName)
        {
            this.MessagePart = BaseEntityFactory.CreateMessagePart(mimeEntity);
            this.mimeEntity = mimeEntity;
            this.MessagePart.PartName = partName;
            this.SetDownloadBody(mimeEntity);
        }

        public MailMessagePartMetadata(MailMessagePart mailMessagePart)
        {
            this.MessagePart = mailMessagePart;
            // A top-level part, which has an empty name, or an embedded rfc822 message gets its
            // full header block through "HEADER". Any other nested part uses "MIME" to fetch just
            // its own MIME headers.
            if ((this.MessagePart.PartName == string.Empty) || (this.MessagePart.ContentMediaSubType == "rfc822"))
            {
                this.headerQuery = "HEADER";
            }
            else
            {
                this.headerQuery = "MIME";
            }

            this.SetDownloadBody(mailMessagePart);
        }

        public MailMessagePart MessagePart { get; private set; }
        public bool DownloadBody { get; private set; }

        public BodyPart BodyPart {  get { return this.bodyPart; } }
        public MimeKit.MimeEntity MimeEntity { get { return this.mimeEntity; } }

        /// <summary>
        /// A part named "2.1" with "MIME" gives "2.1.MIME", while an unnamed part gives just
        /// "HEADER".
        /// </summary>
        public string HeaderQuery => this.MessagePart.PartName == string.Empty ? this.headerQuery : this.MessagePart.PartName + "." + this.headerQuery;

        public string BodyQuery
        {
            get
            {
                // A named part is fetched by its own name. An unnamed part gets "TEXT" when it is
                // flagged Text, "1" when it has neither the Text nor the TextCalendar flag, and an
                // empty string when it is a calendar without the Text flag.
                string result = this.MessagePart.PartName;
                if (this.MessagePart.PartName == string.Empty)
                {
                    if (this.MessagePart.Types.HasFlag(MailMessagePartTypes.Text))
                    {
                        result = "TEXT";
                    }
                    else if (!this.MessagePart.Types.HasFlag(MailMessagePartTypes.TextCalendar))
                    {
                        //// 1 is the default attachment part name.
                        result = "1";
                    }
                }

                return result;
            }
        }

        private void SetDownloadBody(BodyPart bodyPart)
        {
            // Lowercasing lets the shared rule compare against "multipart" exactly, whatever case
            // the message used.
            string mediaType = bodyPart.ContentType?.MediaType?.ToLower();
            string mediaSubtype = bodyPart.ContentType?.MediaSubtype?.ToLower();

            SetDownloadBody(mediaType, mediaSubtype);
        }

        private void SetDownloadBody(MimeKit.MimeEntity mimeEntity)
        {
            string mediaType = mimeEntity.ContentType?.MediaType?.ToLower();
            string mediaSubtype = mimeEntity.ContentType?.MediaSubtype?.ToLower();

            SetDownloadBody(mediaType, mediaSubtype);
        }

        private void SetDownloadBody(MailMessagePart massagePart)
        {
            string mediaType = massagePart.ContentMediaType?.ToLower();
            string mediaSubtype = massagePart.ContentMediaSubType?.ToLower();

            SetDownloadBody(mediaType, mediaSubtype);
        }

        private void SetDownloadBody(string mediaType, string mediaSubtype)
        {
            // Only a multipart with a non-empty subtype skips its body, because its children carry
            // the content. For example, "multipart"/"mixed" gives false, and "multipart" with a
            // null subtype or "text"/"plain" gives true.
            if (!String.IsNullOrEmpty(mediaType) && !String.IsNullOrEmpty(mediaSubtype) &&  mediaType == "multipart")
            {
                this.DownloadBody = false;
            }
            else
            {
                this.DownloadBody = true;
            }
        }
    }
}
