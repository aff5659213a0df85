/*
 * Holds a lightweight mail message summary and tracks which of its persisted fields change. Most
 * setters compare the incoming value with the stored one and, only on a real change, store it and
 * record the property name through AddDirtyProperty from BaseDbEntity. OldFolderId,
 * AttachmentsCountCache, ClientFlags and Account are plain storage without that tracking.
 * Read-only members derive local dates, combined flags and attachment presence on each read.
 * Explicit interface members expose the int identifiers as ulong for IHasUid, IHasFolderId and
 * IMailMessageSummaryLight.
 */
using System;
using System.Runtime.CompilerServices;
using OfficeSuite.Mail.Common.Contracts;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Storage.Data;

namespace OfficeSuite.Mail.Storage.Entities
{
    public class MailMessageSummaryLight
        : BaseDbEntity,IMailMessageSummaryLight 

    {
        private int folderId;
        private int oldFolderId;
        private int remoteFolderId;
        private System.DateTime utcDate;
        private System.DateTime utcDeliveryDate;
        private bool isReply;
        private MailImportance importance;
        private ulong size;
        private MailMessageFlags originalFlags;
        private int modifiedFlagsBits;
        private int attachmentsCountCache;
        private string threadUid;
        private ulong? gmailMessageId;

        /// <summary>
        /// The three text fields start as empty strings, and their setters turn null into an empty
        /// string, so they stay non-null.
        /// </summary>
        private string subject = string.Empty;
        private string senderCache = string.Empty;
        private string toCache = string.Empty;

        public Account Account { get; set; }

        /// <summary>
        /// Id is cast to ulong, so in an unchecked context a negative Id such as -1 reads as
        /// 18446744073709551615.
        /// </summary>
        ulong IHasUid.Id => (ulong)Id;

        ulong IHasFolderId.FolderId => (ulong)FolderId;

        /// <summary>
        /// The value round-trips through int: in an unchecked context a ulong of 4294967297 is
        /// narrowed and stored as 1. Writes go through FolderId, so the change is tracked.
        /// </summary>
        ulong IMailMessageSummaryLight.FolderId { get => (ulong)FolderId; set => FolderId = (int)value; }

        /// <summary>
        /// Writes through the interface land in AttachmentsCountCache, which records no dirty
        /// property, so the entity is not marked changed.
        /// </summary>
        int IMailMessageSummaryLight.AttachmentsCount { get => AttachmentsCountCache; set => AttachmentsCountCache = value; }

        public int FolderId
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)] 
            get => folderId;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set
            {
                // Assigning the same folder again neither stores it nor marks the entity dirty.
                // Only a different value is recorded.
                if (folderId != value)
                {
                    folderId = value;

                    AddDirtyProperty(nameof(FolderId));
                }
            }
        }

        /// <summary>
        /// Unlike FolderId, this setter writes the field without calling AddDirtyProperty.
        /// </summary>
        public int OldFolderId
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => oldFolderId;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set => oldFolderId = value;
        }

        public int RemoteFolderId
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => remoteFolderId;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set
            {
                if (remoteFolderId != value)
                {
                    remoteFolderId = value;

                    AddDirtyProperty(nameof(RemoteFolderId));
                }
            }
        }

        public string Subject
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => subject;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set
            {
                // The comparison runs before null is replaced. Assigning null while Subject is
                // already empty therefore still stores an empty string and records Subject as
                // dirty.
                if (subject != value)
                {
                    subject = value ?? string.Empty;

                    AddDirtyProperty(nameof(Subject));
                }
            }
        }

        public string SenderCache
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => senderCache;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set
            {
                if (senderCache != value)
                {
                    // Same null handling as Subject.
                    senderCache = value ?? string.Empty;

                    AddDirtyProperty(nameof(SenderCache));
                }
            }
        }

        public string ToCache
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => toCache;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set
            {
                if (toCache != value)
                {
                    // Same null handling as Subject.
                    toCache = value ?? string.Empty;

                    AddDirtyProperty(nameof(ToCache));
                }
            }
        }

        public DateTime UtcDate
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => utcDate;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set
            {
                if (utcDate != value)
                {
                    utcDate = value;
                    AddDirtyProperty(nameof(UtcDate));
                }
            }
        }

        /// <summary>
        /// Converted on every read. ToLocalTime treats an Unspecified-kind value as UTC and returns
        /// a Local-kind value unchanged.
        /// </summary>
        public DateTime LocalDate => UtcDate.ToLocalTime();

        public DateTime UtcDeliveryDate
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)] 
            get => utcDeliveryDate;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set
            {
                if (utcDeliveryDate != value)
                {
                    utcDeliveryDate = value;
                    AddDirtyProperty(nameof(UtcDeliveryDate));
                }
            }
        }

        /// <summary>
        /// Same conversion rules as LocalDate, applied to the delivery date.
        /// </summary>
        public DateTime LocalDeliveryDate => UtcDeliveryDate.ToLocalTime();

        public bool IsReply
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => isReply;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set
            {
                if (isReply != value)
                {
                    isReply = value;

                    AddDirtyProperty(nameof(IsReply));
                }
            }
        }

        public MailImportance Importance
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)] 
            get => importance;

            [MethodImpl(MethodImplOptions.AggressiveInlining)] 
            set
            {
                if (importance != value)
                {
                    importance = value;
                    AddDirtyProperty(nameof(Importance));
                }
            }
        }

        public ulong Size
        {
            get => size;
            set
            {
                if (size != value)
                {
                    size = value;
                    AddDirtyProperty(nameof(Size));
                }
            }
        }

        public MailMessageFlags OriginalFlags
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)] 
            get => originalFlags;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set
            {
                if (originalFlags != value)
                {
                    originalFlags = value;
                    AddDirtyProperty(nameof(OriginalFlags));
                }
            }
        }

        public int ModifiedFlagsBits
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => modifiedFlagsBits;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set
            {
                if (modifiedFlagsBits != value)
                {
                    modifiedFlagsBits = value;
                    AddDirtyProperty(nameof(ModifiedFlagsBits));
                }
            }
        }

        /// <summary>
        /// Recomputed by MailItemFlagsHelper from this summary on each read. It has no backing
        /// field and no dirty tracking.
        /// </summary>
        public MailMessageFlags CombinedFlags => MailItemFlagsHelper.CalculateCombinedFlags(this);

        /// <summary>
        /// Plain field storage. Unlike Size and the other tracked values, setting it never calls
        /// AddDirtyProperty.
        /// </summary>
        public int AttachmentsCountCache
        {
            get => attachmentsCountCache;
            set => attachmentsCountCache = value;
        }

        /// <summary>
        /// True for any count above zero. A zero or negative cache reads as no attachments.
        /// </summary>
        public bool HasAttachments => AttachmentsCountCache > 0;

        /// <summary>
        /// Auto-property with no change tracking.
        /// </summary>
        public ClientFlags ClientFlags { get; set; }

        public string ThreadUid
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => threadUid;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set
            {
                // There is no null coercion here, so ThreadUid can hold null, unlike Subject and
                // the cache strings.
                if (threadUid != value)
                {
                    threadUid = value;
                    AddDirtyProperty(nameof(ThreadUid));
                }
            }
        }

        public ulong? GmailMessageId
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => gmailMessageId;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set
            {
                // Lifted comparison: null against null counts as equal, while null against a
                // value, in either direction, counts as a change and is recorded.
                if (gmailMessageId != value)
                {
                    gmailMessageId = value;
                    AddDirtyProperty(nameof(GmailMessageId));
                }
            }
        }
    }
}
