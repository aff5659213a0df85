/*
 * Defines storage entities for one MIME part of a mail message, for its raw header and body bytes,
 * and for several index records. MailMessagePart, MailMessagePartBody and MailMessagePartHeader
 * derive from DataItem and share one property pattern. Each getter calls VerifyPartialRead with
 * its column value before returning the field. Each setter calls OnBeforeSetterInvoked and then
 * ORs that column value into modificationBits when the value changes or the column is not yet
 * loaded. The column values come from three enums imported under alias names, so
 * MailAttachmentItemProperties here means MailMessagePartColumn. MailMessagePart also builds a
 * flags classification from its content headers through a static string table, and scales
 * ContentLength according to ContentTransferEncoding.
 */
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using MailAttachmentItemProperties = OfficeSuite.Mail.Storage.Entities.MailMessagePartColumn;
using MailMessageBodyProperties = OfficeSuite.Mail.Storage.Entities.MailMessagePartBodyColumn;
using MailMessageHeaderProperties = OfficeSuite.Mail.Storage.Entities.MailMessagePartHeaderColumn;

namespace OfficeSuite.Mail.Storage.Entities
{
    /// <summary>
    /// Holds the header fields of one part as tracked columns; Header and Body hold separate
    /// entities alongside them.
    /// </summary>
    public class MailMessagePart : DataItem
    {
        #region Private Fields

        private MailMessagePartTypes types;
        private string partName;
        private string contentDisposition;
        private string fileName;
        private string contentMd5;
        private string contentTransferEncoding;
        private string contentCharset;
        private string contentMediaType;
        private string contentMediaSubType;
        private string contentId;
        private long? contentLength;
        /// <summary>
        /// Shared by all instances and read only by the Types getter. One table serves three
        /// lookups: a disposition value, a bare media type, and a type/subtype pair are each
        /// compared against every Value, ignoring case. All Values are distinct, so each lookup
        /// matches at most one entry.
        /// </summary>
        private static Dictionary<MailMessagePartTypes, string> attachmentTypeToDescriptionMapping = new Dictionary<MailMessagePartTypes, string> 
        {
            {  MailMessagePartTypes.Unknown,                 "unknown" }, 
            {  MailMessagePartTypes.Attachment,              "attachment" },
            {  MailMessagePartTypes.Inline,                  "inline" },
            {  MailMessagePartTypes.FormData,                "form-data" },
            {  MailMessagePartTypes.Text,                    "text" },
            {  MailMessagePartTypes.TextPlain,               "text/plain" },
            {  MailMessagePartTypes.TextHtml,                "text/html" },
            {  MailMessagePartTypes.MessageRfc822,                  "message/rfc822" },
            {  MailMessagePartTypes.TextCalendar,          "text/calendar" },
            {  MailMessagePartTypes.Multipart,               "multipart" }
        };
        private string contentLocation;
        private ulong? summaryId;

        #endregion

        #region Public Properties

        /// <summary>
        /// Plain auto-properties: assigning Header or Body does not call OnBeforeSetterInvoked or
        /// touch modificationBits, unlike the column-backed properties below.
        /// </summary>
        public MailMessagePartHeader Header { get; set; }
        public MailMessagePartBody Body { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns ContentLength unchanged unless ContentTransferEncoding is base64, in which case
        /// the length is scaled down. Both values are read through their getters, so their
        /// VerifyPartialRead calls run here as well.
        /// </summary>
        public long CalculateContentLength()
        {
            // A null length is taken as 0; for base64 that gives -2 before clamping, so the result
            // is 0.
            long size = this.ContentLength ?? 0;

            // Case-insensitive compare, so BASE64 and Base64 also match; a null encoding does not
            // compare equal and skips the adjustment.
            if (string.Compare(this.ContentTransferEncoding, "base64", true) == 0)
            {
                long chunkSize = 73;
                long contentLineSize = 54;

                // Integer division removes one delimiter per full 74 units. Example: size 740
                // gives 10 delimiters, then (730 / 73) * 54 - 2 = 538, and Ceiling keeps 538. Size
                // 10 gives 0 delimiters and 10 / 73 * 54 - 2 ≈ 5.40, which rounds up to 6.
                long delimiters = size / (chunkSize + 1);
                // The division is done in double so the fraction survives until Math.Ceiling;
                // Math.Max holds very short inputs, whose value after subtracting 2 is negative,
                // at 0.
                size = Math.Max(0L, (long)Math.Ceiling((double)(size - delimiters) / chunkSize * contentLineSize - 2));
            }
            return size;
        }

        #endregion

        #region Internal Constructors

        /// <summary>
        /// Builds an instance from stored values. It writes the fields directly, so no setter runs,
        /// OnBeforeSetterInvoked is not called, and modificationBits is left unchanged.
        /// </summary>
        internal MailMessagePart(string partName, string contentDisposition, string fileName, string contentMd5, string contentTransferEncoding, string contentCharset, string contentMediaType, string contentMediaSubType, string contentId, long? contentLength, MailMessagePartTypes types, string contentLocation, ulong? summaryId)
        {
            this.partName = partName;
            this.contentDisposition = contentDisposition;
            this.fileName = fileName;
            this.contentMd5 = contentMd5;
            this.contentTransferEncoding = contentTransferEncoding;
            this.contentCharset = contentCharset;
            this.contentMediaType = contentMediaType;
            this.contentMediaSubType = contentMediaSubType;
            this.contentId = contentId;
            this.contentLength = contentLength;
            this.types = types;
            this.contentLocation = contentLocation;
            this.summaryId = summaryId;
        }

        #endregion

        #region Public Constructors

        /// <summary>
        /// Leaves every field at its default: strings and nullable values are null.
        /// CalculateContentLength then returns 0, and Types gets no table match, so only the
        /// ContentId rule applies.
        /// </summary>
        public MailMessagePart()
        {
        }

        #endregion

        #region Entity Properties

        /// <summary>
        /// PartName and every column property after it follow one pattern. The setter calls
        /// OnBeforeSetterInvoked first, then records a change when the value differs or the column
        /// is not yet loaded. Writing the same value into an unloaded column therefore still marks
        /// it modified.
        /// </summary>
        public string PartName
        {
            get
            {
                this.VerifyPartialRead((ulong)(MailAttachmentItemProperties.PartName));
                return this.partName;
            }
            set
            {
                this.OnBeforeSetterInvoked();
                // Read before the field changes; this one result decides both whether to mark the
                // column and whether to clear its partial-read flag afterwards.
                bool isPropertyLoadedInCache = this.IsPropertyLoaded((ulong)(MailAttachmentItemProperties.PartName));
                if (value != this.partName || !isPropertyLoadedInCache)
                {
                    // modificationBits accumulates: bits from earlier setters stay set, and this
                    // setter only adds its own column value.
                    this.modificationBits |= (ulong)MailAttachmentItemProperties.PartName;
                    this.partName = value;

                    if (!isPropertyLoadedInCache)
                    {
                        // Runs only for a column that was not loaded, and only after the new value
                        // has been stored.
                        this.ClearPartialReadFlag((ulong)(MailAttachmentItemProperties.PartName));
                    }
                }
            }
        }

        public string ContentDisposition
        {
            get
            {
                this.VerifyPartialRead((ulong)(MailAttachmentItemProperties.ContentDisposition));
                return this.contentDisposition;
            }
            set
            {
                this.OnBeforeSetterInvoked();
                bool isPropertyLoadedInCache = this.IsPropertyLoaded((ulong)(MailAttachmentItemProperties.ContentDisposition));
                // String != compares by value and ordinally, so a change only in letter case still
                // counts as a change and marks the column.
                if (value != this.contentDisposition || !isPropertyLoadedInCache)
                {
                    this.modificationBits |= (ulong)MailAttachmentItemProperties.ContentDisposition;
                    this.contentDisposition = value;

                    if (!isPropertyLoadedInCache)
                    {
                        this.ClearPartialReadFlag((ulong)(MailAttachmentItemProperties.ContentDisposition));
                    }
                }
            }
        }

        public string FileName
        {
            get
            {
                this.VerifyPartialRead((ulong)(MailAttachmentItemProperties.FileName));
                return this.fileName;
            }
            set
            {
                this.OnBeforeSetterInvoked();
                bool isPropertyLoadedInCache = this.IsPropertyLoaded((ulong)(MailAttachmentItemProperties.FileName));
                if (value != this.fileName || !isPropertyLoadedInCache)
                {
                    this.modificationBits |= (ulong)MailAttachmentItemProperties.FileName;
                    this.fileName = value;

                    if (!isPropertyLoadedInCache)
                    {
                        this.ClearPartialReadFlag((ulong)(MailAttachmentItemProperties.FileName));
                    }
                }
            }
        }

        public string ContentMd5
        {
            get
            {
                this.VerifyPartialRead((ulong)(MailAttachmentItemProperties.ContentMd5));
                return this.contentMd5;
            }
            set
            {
                this.OnBeforeSetterInvoked();
                bool isPropertyLoadedInCache = this.IsPropertyLoaded((ulong)(MailAttachmentItemProperties.ContentMd5));
                if (value != this.contentMd5 || !isPropertyLoadedInCache)
                {
                    this.modificationBits |= (ulong)MailAttachmentItemProperties.ContentMd5;
                    this.contentMd5 = value;

                    if (!isPropertyLoadedInCache)
                    {
                        this.ClearPartialReadFlag((ulong)(MailAttachmentItemProperties.ContentMd5));
                    }
                }
            }
        }

        /// <summary>
        /// CalculateContentLength compares this value to base64 ignoring case; any other value
        /// leaves the length unscaled.
        /// </summary>
        public string ContentTransferEncoding
        {
            get
            {
                this.VerifyPartialRead((ulong)(MailAttachmentItemProperties.ContentTransferEncoding));
                return this.contentTransferEncoding;
            }
            set
            {
                this.OnBeforeSetterInvoked();
                bool isPropertyLoadedInCache = this.IsPropertyLoaded((ulong)(MailAttachmentItemProperties.ContentTransferEncoding));
                if (value != this.contentTransferEncoding || !isPropertyLoadedInCache)
                {
                    this.modificationBits |= (ulong)MailAttachmentItemProperties.ContentTransferEncoding;
                    this.contentTransferEncoding = value;

                    if (!isPropertyLoadedInCache)
                    {
                        this.ClearPartialReadFlag((ulong)(MailAttachmentItemProperties.ContentTransferEncoding));
                    }
                }
            }
        }

        public string ContentCharset
        {
            get
            {
                this.VerifyPartialRead((ulong)(MailAttachmentItemProperties.ContentCharset));
                return this.contentCharset;
            }
            set
            {
                this.OnBeforeSetterInvoked();
                bool isPropertyLoadedInCache = this.IsPropertyLoaded((ulong)(MailAttachmentItemProperties.ContentCharset));
                if (value != this.contentCharset || !isPropertyLoadedInCache)
                {
                    this.modificationBits |= (ulong)MailAttachmentItemProperties.ContentCharset;
                    this.contentCharset = value;

                    if (!isPropertyLoadedInCache)
                    {
                        this.ClearPartialReadFlag((ulong)(MailAttachmentItemProperties.ContentCharset));
                    }
                }
            }
        }

        /// <summary>
        /// Types matches this value on its own against the table, and also joined with
        /// ContentMediaSubType as type/subtype.
        /// </summary>
        public string ContentMediaType
        {
            get
            {
                this.VerifyPartialRead((ulong)(MailAttachmentItemProperties.ContentMediaType));
                return this.contentMediaType;
            }
            set
            {
                this.OnBeforeSetterInvoked();
                bool isPropertyLoadedInCache = this.IsPropertyLoaded((ulong)(MailAttachmentItemProperties.ContentMediaType));
                if (value != this.contentMediaType || !isPropertyLoadedInCache)
                {
                    this.modificationBits |= (ulong)MailAttachmentItemProperties.ContentMediaType;
                    this.contentMediaType = value;

                    if (!isPropertyLoadedInCache)
                    {
                        this.ClearPartialReadFlag((ulong)(MailAttachmentItemProperties.ContentMediaType));
                    }
                }
            }
        }

        /// <summary>
        /// Within Types this is read only together with a non-empty ContentMediaType; a subtype
        /// whose type is empty adds no flag.
        /// </summary>
        public string ContentMediaSubType
        {
            get
            {
                this.VerifyPartialRead((ulong)(MailAttachmentItemProperties.ContentMediaSubType));
                return this.contentMediaSubType;
            }
            set
            {
                this.OnBeforeSetterInvoked();
                bool isPropertyLoadedInCache = this.IsPropertyLoaded((ulong)(MailAttachmentItemProperties.ContentMediaSubType));
                if (value != this.contentMediaSubType || !isPropertyLoadedInCache)
                {
                    this.modificationBits |= (ulong)MailAttachmentItemProperties.ContentMediaSubType;
                    this.contentMediaSubType = value;

                    if (!isPropertyLoadedInCache)
                    {
                        this.ClearPartialReadFlag((ulong)(MailAttachmentItemProperties.ContentMediaSubType));
                    }
                }
            }
        }

        /// <summary>
        /// Types adds Attachment only when this is null or empty. A part with a content id and no
        /// text or multipart flag is therefore not given Attachment by that rule.
        /// </summary>
        public string ContentId
        {
            get
            {
                this.VerifyPartialRead((ulong)(MailAttachmentItemProperties.ContentId));
                return this.contentId;
            }
            set
            {
                this.OnBeforeSetterInvoked();
                bool isPropertyLoadedInCache = this.IsPropertyLoaded((ulong)(MailAttachmentItemProperties.ContentId));
                if (value != this.contentId || !isPropertyLoadedInCache)
                {
                    this.modificationBits |= (ulong)MailAttachmentItemProperties.ContentId;
                    this.contentId = value;

                    if (!isPropertyLoadedInCache)
                    {
                        this.ClearPartialReadFlag((ulong)(MailAttachmentItemProperties.ContentId));
                    }
                }
            }
        }

        /// <summary>
        /// CalculateContentLength reads this through the getter. Nullable comparison in the setter
        /// means null and a number differ, while two nulls are equal.
        /// </summary>
        public long? ContentLength
        {
            get
            {
                this.VerifyPartialRead((ulong)(MailAttachmentItemProperties.ContentLength));
                return this.contentLength;
            }
            set
            {
                this.OnBeforeSetterInvoked();
                bool isPropertyLoadedInCache = this.IsPropertyLoaded((ulong)(MailAttachmentItemProperties.ContentLength));
                if (value != this.contentLength || !isPropertyLoadedInCache)
                {
                    this.modificationBits |= (ulong)MailAttachmentItemProperties.ContentLength;
                    this.contentLength = value;

                    if (!isPropertyLoadedInCache)
                    {
                        this.ClearPartialReadFlag((ulong)(MailAttachmentItemProperties.ContentLength));
                    }
                }
            }
        }

        /// <summary>
        /// Computed on every read from ContentDisposition, ContentMediaType, ContentMediaSubType
        /// and ContentId. It is neither stored nor tracked in modificationBits. Each matching table
        /// entry ORs its flag in, so one part can carry several flags.
        /// </summary>
        public MailMessagePartTypes Types
        {
            get
            {
                // Example: disposition inline, type text and subtype plain give Inline | Text |
                // TextPlain, and TextPlain then blocks the Attachment rule. Type image with
                // subtype png, no disposition and no content id match nothing, so Attachment is
                // ORed in.
                MailMessagePartTypes types = MailMessagePartTypes.Unknown;
                if (!string.IsNullOrEmpty(this.ContentDisposition))
                {
                    // FirstOrDefault returns a KeyValuePair struct, so rv.HasValue is true even
                    // when nothing matches. In that case the key is the enum's zero value, and
                    // ORing it leaves types unchanged. Both sides are lowered, so the match
                    // ignores case.
                    KeyValuePair<MailMessagePartTypes, string>? rv = attachmentTypeToDescriptionMapping.Where(x => x.Value.ToLower() == this.ContentDisposition?.ToLower()).FirstOrDefault();
                    if (rv.HasValue)
                        types |= rv.Value.Key;
                }
                if (!string.IsNullOrEmpty(this.ContentMediaType))
                {
                    KeyValuePair<MailMessagePartTypes, string>? rv = attachmentTypeToDescriptionMapping.Where(x => x.Value.ToLower() == this.ContentMediaType?.ToLower()).FirstOrDefault();
                    if (rv.HasValue)
                        types |= rv.Value.Key;
                }
                if (!string.IsNullOrEmpty(this.ContentMediaType) && !string.IsNullOrEmpty(this.ContentMediaSubType))
                {
                    // Joins type and subtype with a slash; for example text and HTML give
                    // text/html, which selects TextHtml.
                    KeyValuePair<MailMessagePartTypes, string>? rv = attachmentTypeToDescriptionMapping.Where(x => x.Value.ToLower() == this.ContentMediaType?.ToLower() + "/" + this.ContentMediaSubType?.ToLower()).FirstOrDefault();
                    if (rv.HasValue)
                        types |= rv.Value.Key;
                }

                // adjust according to content id
                if (!types.HasFlag(MailMessagePartTypes.Multipart) &&
                    !types.HasFlag(MailMessagePartTypes.TextPlain) &&
                    !types.HasFlag(MailMessagePartTypes.TextHtml) &&
                    !types.HasFlag(MailMessagePartTypes.TextCalendar) &&
                    string.IsNullOrEmpty(this.ContentId))
                    types |= MailMessagePartTypes.Attachment;

                return types;
            }
            set
            {
                // The value is derived only, so any assignment fails with NotSupportedException.
                throw new System.NotSupportedException();
            }
        }


        public string ContentLocation
        {
            get
            {
                this.VerifyPartialRead((ulong)(MailAttachmentItemProperties.ContentLocation));
                return this.contentLocation;
            }
            set
            {
                this.OnBeforeSetterInvoked();
                bool isPropertyLoadedInCache = this.IsPropertyLoaded((ulong)(MailAttachmentItemProperties.ContentLocation));
                if (value != this.contentLocation || !isPropertyLoadedInCache)
                {
                    this.modificationBits |= (ulong)MailAttachmentItemProperties.ContentLocation;
                    this.contentLocation = value;

                    if (!isPropertyLoadedInCache)
                    {
                        this.ClearPartialReadFlag((ulong)(MailAttachmentItemProperties.ContentLocation));
                    }
                }
            }
        }

        /// <summary>
        /// Nullable comparison: setting null on a loaded column that is already null is no change
        /// and marks nothing.
        /// </summary>
        public ulong? SummaryId
        {
            get
            {
                this.VerifyPartialRead((ulong)(MailAttachmentItemProperties.SummaryId));
                return this.summaryId;
            }
            set
            {
                this.OnBeforeSetterInvoked();
                bool isPropertyLoadedInCache = this.IsPropertyLoaded((ulong)(MailAttachmentItemProperties.SummaryId));
                if (value != this.summaryId || !isPropertyLoadedInCache)
                {
                    this.modificationBits |= (ulong)MailAttachmentItemProperties.SummaryId;
                    this.summaryId = value;

                    if (!isPropertyLoadedInCache)
                    {
                        this.ClearPartialReadFlag((ulong)(MailAttachmentItemProperties.SummaryId));
                    }
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Holds one byte blob next to a PartId, with the same column tracking, using
    /// MailMessagePartBodyColumn values through the alias MailMessageBodyProperties.
    /// </summary>
    public class MailMessagePartBody : DataItem
    {
        #region Private Fields

        private ulong partId;
        /// <summary>
        /// The constructor and the setter store the array reference they are given and do not check
        /// it for null.
        /// </summary>
        private byte[] content;

        #endregion

        #region Internal Constructors

        internal MailMessagePartBody(ulong partId, byte[] content)
        {
            this.partId = partId;
            this.content = content;
        }

        #endregion

        #region Public Constructors

        public MailMessagePartBody()
        {
        }

        #endregion

        #region Entity Properties

        /// <summary>
        /// 0 is both the default and a storable value, so an unset PartId and PartId 0 cannot be
        /// told apart by value alone.
        /// </summary>
        public ulong PartId
        {
            get
            {
                this.VerifyPartialRead((ulong)(MailMessageBodyProperties.PartId));
                return this.partId;
            }
            set
            {
                this.OnBeforeSetterInvoked();
                bool isPropertyLoadedInCache = this.IsPropertyLoaded((ulong)(MailMessageBodyProperties.PartId));
                if (value != this.partId || !isPropertyLoadedInCache)
                {
                    this.modificationBits |= (ulong)MailMessageBodyProperties.PartId;
                    this.partId = value;

                    if (!isPropertyLoadedInCache)
                    {
                        this.ClearPartialReadFlag((ulong)(MailMessageBodyProperties.PartId));
                    }
                }
            }
        }

        public byte[] Content
        {
            get
            {
                this.VerifyPartialRead((ulong)(MailMessageBodyProperties.Content));
                return this.content;
            }
            set
            {
                this.OnBeforeSetterInvoked();
                bool isPropertyLoadedInCache = this.IsPropertyLoaded((ulong)(MailMessageBodyProperties.Content));
                // Arrays compare by reference: assigning a new array with the same bytes marks the
                // column modified, while editing the stored array in place leaves modificationBits
                // unchanged.
                if (value != this.content || !isPropertyLoadedInCache)
                {
                    this.modificationBits |= (ulong)MailMessageBodyProperties.Content;
                    this.content = value;

                    if (!isPropertyLoadedInCache)
                    {
                        this.ClearPartialReadFlag((ulong)(MailMessageBodyProperties.Content));
                    }
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Index record whose only member of its own is PartId; everything else comes from IndexEntity.
    /// </summary>
    public class MailMessagePartContentIndex : Organizer.Storage.Entities.IndexEntity
    {
        public ulong PartId { get; set; }

        public MailMessagePartContentIndex() : base()
        {
        }
    }

    /// <summary>
    /// Same shape as MailMessagePartContentIndex, but a separate type.
    /// </summary>
    public class MailMessagePartFileNameIndex : Organizer.Storage.Entities.IndexEntity
    {
        public ulong PartId { get; set; }

        public MailMessagePartFileNameIndex() : base()
        {

        }
    }

    /// <summary>
    /// Matches MailMessagePartBody field for field, but its column values come from
    /// MailMessagePartHeaderColumn through the alias MailMessageHeaderProperties, so its bits are
    /// reckoned against that enum.
    /// </summary>
    public class MailMessagePartHeader : DataItem
    {
        #region Private Fields

        private ulong partId;
        private byte[] content;

        #endregion

        #region Internal Constructors

        internal MailMessagePartHeader(ulong partId, byte[] content)
        {
            this.partId = partId;
            this.content = content;
        }

        #endregion

        #region Public Constructors

        public MailMessagePartHeader()
        {
        }

        #endregion

        #region Entity Properties

        public ulong PartId
        {
            get
            {
                this.VerifyPartialRead((ulong)(MailMessageHeaderProperties.PartId));
                return this.partId;
            }
            set
            {
                this.OnBeforeSetterInvoked();
                bool isPropertyLoadedInCache = this.IsPropertyLoaded((ulong)(MailMessageHeaderProperties.PartId));
                if (value != this.partId || !isPropertyLoadedInCache)
                {
                    this.modificationBits |= (ulong)MailMessageHeaderProperties.PartId;
                    this.partId = value;

                    if (!isPropertyLoadedInCache)
                    {
                        this.ClearPartialReadFlag((ulong)(MailMessageHeaderProperties.PartId));
                    }
                }
            }
        }

        public byte[] Content
        {
            get
            {
                this.VerifyPartialRead((ulong)(MailMessageHeaderProperties.Content));
                return this.content;
            }
            set
            {
                this.OnBeforeSetterInvoked();
                bool isPropertyLoadedInCache = this.IsPropertyLoaded((ulong)(MailMessageHeaderProperties.Content));
                // Reference comparison, as in MailMessagePartBody.Content: only a different array
                // instance, or an unloaded column, records a change.
                if (value != this.content || !isPropertyLoadedInCache)
                {
                    this.modificationBits |= (ulong)MailMessageHeaderProperties.Content;
                    this.content = value;

                    if (!isPropertyLoadedInCache)
                    {
                        this.ClearPartialReadFlag((ulong)(MailMessageHeaderProperties.Content));
                    }
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Adds no members to IndexEntity; only the type tells sender index records apart from subject
    /// index records.
    /// </summary>
    public class MailMessageSenderIndex : Organizer.Storage.Entities.IndexEntity
    {
        public MailMessageSenderIndex() : base()
        {

        }
    }

    public class MailMessageSubjectIndex : Organizer.Storage.Entities.IndexEntity
    {
        public MailMessageSubjectIndex() : base()
        {

        }
    }
}
