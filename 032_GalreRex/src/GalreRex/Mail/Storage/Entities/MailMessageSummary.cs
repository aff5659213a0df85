/*
 * Holds one mail message's summary row as storage fields behind properties that check partial
 * loading when read and record per-column changes when written. Each tracked getter first calls
 * VerifyPartialRead with its MailMessageSummaryColumn flag. Each setter calls
 * OnBeforeSetterInvoked, ORs that flag into modificationBits when the value differs or the column
 * was never loaded, and then clears the column's partial-read flag. Local dates, bodies,
 * attachments and address lists by role are recomputed on every access from the tracked fields and
 * from the untracked Account, Addresses and MessageParts. The internal constructor and
 * ShallowClone move raw field values without going through the setters, so they record no changes.
 */
using OfficeSuite.Mail.Common.Contracts;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Common.Extensions;
using OfficeSuite.Mail.Storage.Migrations;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Organizer.Storage.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using Account = OfficeSuite.Organizer.Common.Data.Account;

namespace OfficeSuite.Mail.Storage.Entities
{
	public class MailMessageSummary  : DataItem,
		IHasUid,
		IMailMessageSummary,
		IMailMessageSummaryLight,
		IHasAccount,
		IHasFlags,
		IHasUtcDeliveryDate,
		IHasLocalDeliveryDate,
		IHasSubject,
		IHasFolderId,
		ISupportAttachments,
		IHasSenderCache,
		IHasToCache,
		IHasSize,
		IHasImportance,
		IHasCombinedFlags,
		IHasClientFlags
	{
		#region Actual storage fields
		private bool append;
		private ulong? copyOf;
		private string remoteId;
		private string messageId;
		private string references;
		private string inReplyTo;
		private string contentPreview;
		private ulong folderId;
		private ulong remoteFolderId;
		/// <summary>
		/// These three strings start empty and their setters turn null into string.Empty; the other
		/// string fields start as null and keep null when it is assigned.
		/// </summary>
		private string subject = string.Empty;
		private string senderCache = string.Empty;
		private string toCache = string.Empty;
		private DateTime utcDate;
		private DateTime utcDeliveryDate;
		private MailImportance importance;
		private ulong size;
		private MailMessageFlags originalFlags;
		private int modifiedFlagsBits;
		private int attachmentsCount;
		private ClientFlags clientFlags;
		private string threadUid;
		private ulong? gmailMessageId;
		private string remoteVersionId;
		#endregion

		#region Computed properties
		/// <summary>
		/// A plain auto-property: it is not checked against partial loading and sets no bit in
		/// modificationBits, so changing it is not recorded as a column change.
		/// </summary>
		public Account Account
		{
			get;
			set;
		}
		/// <summary>
		/// Computed by MailItemFlagsHelper from this whole object on each read, so the result
		/// follows the current flag fields.
		/// </summary>
		public MailMessageFlags CombinedFlags => MailItemFlagsHelper.CalculateCombinedFlags(this);
		
		public string Subject
		{
			get
			{
				VerifyPartialRead((ulong)MailMessageSummaryColumn.Subject);
				return subject;
			}
			set
			{
				// Runs before the comparison on every write, including writes that end up changing
				// nothing.
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageSummaryColumn.Subject);
				// A write to a column that was never loaded counts as a change even when it equals
				// the field's current value, so the column is marked modified and then flagged as
				// loaded. Because null is compared before it is mapped, setting null while subject
				// is "" still marks the column modified, yet the stored value stays "".
				if (value != subject || !isPropertyLoaded)
				{
					// Only ORs in this column's flag; bits already set for other columns are kept,
					// and no setter in this class ever clears a bit.
					modificationBits = modificationBits | (ulong)MailMessageSummaryColumn.Subject;
					subject = value ?? string.Empty;
					if (!isPropertyLoaded)
						ClearPartialReadFlag((ulong)MailMessageSummaryColumn.Subject);
				}
			}
		}
		public string SenderCache
		{
			get
			{
				VerifyPartialRead((ulong)MailMessageSummaryColumn.SenderCache);
				return senderCache;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageSummaryColumn.SenderCache);
				if (value != senderCache || !isPropertyLoaded)
				{
					modificationBits = modificationBits | (ulong)MailMessageSummaryColumn.SenderCache;
					senderCache = value ?? string.Empty;
					if (!isPropertyLoaded)
						ClearPartialReadFlag((ulong)MailMessageSummaryColumn.SenderCache);
				}
			}
		}
		public string ToCache
		{
			get
			{
				VerifyPartialRead((ulong)MailMessageSummaryColumn.ToCache);
				return toCache;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageSummaryColumn.ToCache);
				if (value != toCache || !isPropertyLoaded)
				{
					modificationBits = modificationBits | (ulong)MailMessageSummaryColumn.ToCache;
					toCache = value ?? string.Empty;
					if (!isPropertyLoaded)
						ClearPartialReadFlag((ulong)MailMessageSummaryColumn.ToCache);
				}
			}
		}
		
		/// <summary>
		/// DateTime.ToLocalTime converts a Utc or Unspecified value as if it were UTC and returns a
		/// Local value unchanged, so the result depends on the Kind stored in UtcDate.
		/// </summary>
		public DateTime LocalDate => UtcDate.ToLocalTime();
		public DateTime LocalDeliveryDate => UtcDeliveryDate.ToLocalTime();
		public bool HasAttachments => AttachmentsCount > 0;
		/// <summary>
		/// HTML wins over plain text. With parts Id 1 (plain) and Id 2 (HTML), Body is part 2 and
		/// PlainTextBody is part 1. If there is neither, Body is null.
		/// </summary>
		public MailMessagePart Body => HtmlBody ?? PlainTextBody;
		public MailMessagePart PlainTextBody => PlainTextBodies.FirstOrDefault();
		public MailMessagePart HtmlBody => HtmlBodies.FirstOrDefault();
		private IEnumerable<MailMessagePart> PlainTextBodies => Bodies.Where(p => p.Types.HasFlag(MailMessagePartTypes.TextPlain));
		private IEnumerable<MailMessagePart> HtmlBodies => Bodies.Where(p => p.Types.HasFlag(MailMessagePartTypes.TextHtml));
		/// <summary>
		/// Text parts not flagged as attachments, ordered by Id; the plain and HTML lists above are
		/// filtered from this ordered sequence, so their FirstOrDefault is the lowest Id of each
		/// kind.
		/// </summary>
		public IEnumerable<MailMessagePart> Bodies => MessageParts
			.Where(p => p.Types.HasFlag(MailMessagePartTypes.Text) && !p.Types.HasFlag(MailMessagePartTypes.Attachment))
			.OrderBy(p => p.Id);
		
		/// <summary>
		/// The HTML and plain-text bodies left after the displayed first of each kind is removed.
		/// Except tolerates the null entries that appear when a kind is missing.
		/// </summary>
		private IEnumerable<MailMessagePart> NonDisplayedBodies => HtmlBodies.Union(PlainTextBodies).Except(new[] { HtmlBody, PlainTextBody });
		/// <summary>
		/// Text bodies that carry neither the plain nor the HTML flag.
		/// </summary>
		public IEnumerable<MailMessagePart> StaticBodies => Bodies.Except(PlainTextBodies).Except(HtmlBodies);

		public ICollection<MailMessageSummaryAddress> Addresses
		{
			get;
			// ToList throws ArgumentNullException when null is assigned. Later changes to the
			// caller's collection do not reach this list.
			set => field = value.ToList(); // copy provided data to the own storage
		} = new List<MailMessageSummaryAddress>();

		public ICollection<MailMessagePart> MessageParts
		{
			get;
			// Unlike Addresses, the caller's collection is stored as given, so changes made to it
			// afterwards show through Bodies and Attachments.
			set => field = value;
		} = new List<MailMessagePart>();

		/// <summary>
		/// A part counts as an attachment when it is flagged so, or when its media type is not
		/// exactly "image" (ignoring case) and its type is undefined; secondary bodies (an
		/// alternative's other text or HTML) are then added without duplicates.
		/// </summary>
		public IEnumerable<MailMessagePart>? Attachments => MessageParts?
			.Where(p => p.Types.HasFlag(MailMessagePartTypes.Attachment) || string.Compare(p.ContentMediaType, "image", StringComparison.InvariantCultureIgnoreCase) != 0 && p.Types == MailMessagePartTypes.Unknown)
			.Union(NonDisplayedBodies);

		/// <summary>
		/// Each of these filters Addresses by role on every enumeration, reading each address's
		/// Type getter, and is null only when Addresses is null.
		/// </summary>
		public IEnumerable<MailMessageSummaryAddress>? From     => Addresses?.Where(a => a.Type == MailMessageSummaryAddressTypes.From);
		public IEnumerable<MailMessageSummaryAddress>? Sender   => Addresses?.Where(a => a.Type == MailMessageSummaryAddressTypes.Sender);
		public IEnumerable<MailMessageSummaryAddress>? To       => Addresses?.Where(a => a.Type == MailMessageSummaryAddressTypes.To);
		public IEnumerable<MailMessageSummaryAddress>? Cc       => Addresses?.Where(a => a.Type == MailMessageSummaryAddressTypes.Cc);
		public IEnumerable<MailMessageSummaryAddress>? Bcc      => Addresses?.Where(a => a.Type == MailMessageSummaryAddressTypes.Bcc);
		public IEnumerable<MailMessageSummaryAddress>? ReplyTo  => Addresses?.Where(a => a.Type == MailMessageSummaryAddressTypes.ReplyTo);
		#endregion

		/// <summary>
		/// Assigns the fields directly, bypassing the setters, so no modification bits are set and
		/// null strings are stored as given rather than mapped to empty.
		/// </summary>
		internal MailMessageSummary(bool append, ulong? copyOf, string remoteId, string messageId, string references, string inReplyTo, string contentPreview, ulong folderId, ulong remoteFolderId, string subject, string senderCache, string toCache, DateTime utcDate, DateTime utcDeliveryDate, MailImportance importance, ulong size, MailMessageFlags originalFlags, int modifiedFlagsBits, int attachmentsCount, ClientFlags clientFlags, string threadUid, ulong? gmailMessageId, string remoteVersionId)
		{
			this.append = append;
			this.copyOf = copyOf;
			this.remoteId = remoteId;
			this.messageId = messageId;
			this.references = references;
			this.inReplyTo = inReplyTo;
			this.contentPreview = contentPreview;
			this.folderId = folderId;
			this.remoteFolderId = remoteFolderId;
			this.subject = subject;
			this.senderCache = senderCache;
			this.toCache = toCache;
			this.utcDate = utcDate;
			this.utcDeliveryDate = utcDeliveryDate;
			this.importance = importance;
			this.size = size;
			this.originalFlags = originalFlags;
			this.modifiedFlagsBits = modifiedFlagsBits;
			this.attachmentsCount = attachmentsCount;
			this.clientFlags = clientFlags;
			this.threadUid = threadUid;
			this.gmailMessageId = gmailMessageId;
			this.remoteVersionId = remoteVersionId;
		}

		/// <summary>
		/// Leaves every field at its default except the three strings initialised to empty above.
		/// </summary>
		public MailMessageSummary()
		{
		}

		/// <summary>
		/// Follows the same read check and change recording as Subject, but assigns the value as is
		/// because bool has no null.
		/// </summary>
		public bool Append
		{
			get
			{
				VerifyPartialRead((ulong)MailMessageSummaryColumn.Append);
				return append;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageSummaryColumn.Append);
				if (value != append || !isPropertyLoaded)
				{
					modificationBits = modificationBits | (ulong)MailMessageSummaryColumn.Append;
					append = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag((ulong)MailMessageSummaryColumn.Append);
				}
			}
		}
		
		public ulong? CopyOf
		{
			get
			{
				VerifyPartialRead((ulong)MailMessageSummaryColumn.CopyOf);
				return copyOf;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageSummaryColumn.CopyOf);
				// This is a lifted comparison on ulong?: null against null counts as equal, while
				// null against 5 counts as a change.
				if ((value != copyOf) || !isPropertyLoaded)
				{
					modificationBits = modificationBits | (ulong)MailMessageSummaryColumn.CopyOf;
					copyOf = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag((ulong)MailMessageSummaryColumn.CopyOf);
				}
			}
		}
		
		/// <summary>
		/// This string setter and the others below store null as given, unlike Subject, SenderCache
		/// and ToCache.
		/// </summary>
		public string RemoteId
		{
			get
			{
				VerifyPartialRead((ulong)MailMessageSummaryColumn.RemoteId);
				return remoteId;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageSummaryColumn.RemoteId);
				if (value != remoteId || !isPropertyLoaded)
				{
					modificationBits = modificationBits | (ulong)MailMessageSummaryColumn.RemoteId;
					remoteId = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag((ulong)MailMessageSummaryColumn.RemoteId);
				}
			}
		}
		
		public string MessageId
		{
			get
			{
				VerifyPartialRead((ulong)MailMessageSummaryColumn.MessageId);
				return messageId;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageSummaryColumn.MessageId);
				if (value != messageId || !isPropertyLoaded)
				{
					modificationBits = modificationBits | (ulong)MailMessageSummaryColumn.MessageId;
					messageId = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag((ulong)MailMessageSummaryColumn.MessageId);
				}
			}
		}
		
		public string References
		{
			get
			{
				VerifyPartialRead((ulong)MailMessageSummaryColumn.References);
				return references;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageSummaryColumn.References);
				if (value != references || !isPropertyLoaded)
				{
					modificationBits = modificationBits | (ulong)MailMessageSummaryColumn.References;
					references = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag((ulong)MailMessageSummaryColumn.References);
				}
			}
		}
		
		public string InReplyTo
		{
			get
			{
				VerifyPartialRead((ulong)MailMessageSummaryColumn.InReplyTo);
				return inReplyTo;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageSummaryColumn.InReplyTo);
				if (value != inReplyTo || !isPropertyLoaded)
				{
					modificationBits = modificationBits | (ulong)MailMessageSummaryColumn.InReplyTo;
					inReplyTo = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag((ulong)MailMessageSummaryColumn.InReplyTo);
				}
			}
		}
		
		public string ContentPreview
		{
			get
			{
				VerifyPartialRead((ulong)MailMessageSummaryColumn.ContentPreview);
				return contentPreview;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageSummaryColumn.ContentPreview);
				if (value != contentPreview || !isPropertyLoaded)
				{
					modificationBits = modificationBits | (ulong)MailMessageSummaryColumn.ContentPreview;
					contentPreview = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag((ulong)MailMessageSummaryColumn.ContentPreview);
				}
			}
		}
		
		public ulong FolderId
		{
			get
			{
				VerifyPartialRead((ulong)MailMessageSummaryColumn.FolderId);
				return folderId;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageSummaryColumn.FolderId);
				if (value != folderId || !isPropertyLoaded)
				{
					modificationBits = modificationBits | (ulong)MailMessageSummaryColumn.FolderId;
					folderId = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag((ulong)MailMessageSummaryColumn.FolderId);
				}
			}
		}
		
		public ulong RemoteFolderId
		{
			get
			{
				VerifyPartialRead((ulong)MailMessageSummaryColumn.RemoteFolderId);
				return remoteFolderId;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageSummaryColumn.RemoteFolderId);
				if (value != remoteFolderId || !isPropertyLoaded)
				{
					modificationBits = modificationBits | (ulong)MailMessageSummaryColumn.RemoteFolderId;
					remoteFolderId = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag((ulong)MailMessageSummaryColumn.RemoteFolderId);
				}
			}
		}
		
		/// <summary>
		/// The value is stored with whatever DateTimeKind it carries; no conversion happens here,
		/// and LocalDate converts it on each read.
		/// </summary>
		public DateTime UtcDate
		{
			get
			{
				VerifyPartialRead((ulong)MailMessageSummaryColumn.UtcDate);
				return utcDate;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageSummaryColumn.UtcDate);
				if (value != utcDate || !isPropertyLoaded)
				{
					modificationBits = modificationBits | (ulong)MailMessageSummaryColumn.UtcDate;
					utcDate = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag((ulong)MailMessageSummaryColumn.UtcDate);
				}
			}
		}
		
		public DateTime UtcDeliveryDate
		{
			get
			{
				VerifyPartialRead((ulong)MailMessageSummaryColumn.UtcDeliveryDate);
				return utcDeliveryDate;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageSummaryColumn.UtcDeliveryDate);
				if (value != utcDeliveryDate || !isPropertyLoaded)
				{
					modificationBits = modificationBits | (ulong)MailMessageSummaryColumn.UtcDeliveryDate;
					utcDeliveryDate = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag((ulong)MailMessageSummaryColumn.UtcDeliveryDate);
				}
			}
		}
		
		public MailImportance Importance
		{
			get
			{
				VerifyPartialRead((ulong)MailMessageSummaryColumn.Importance);
				return importance;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageSummaryColumn.Importance);
				if (value != importance || !isPropertyLoaded)
				{
					modificationBits = modificationBits | (ulong)MailMessageSummaryColumn.Importance;
					importance = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag((ulong)MailMessageSummaryColumn.Importance);
				}
			}
		}
		
		public ulong Size
		{
			get
			{
				VerifyPartialRead((ulong)MailMessageSummaryColumn.Size);
				return size;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageSummaryColumn.Size);
				if (value != size || !isPropertyLoaded)
				{
					modificationBits = modificationBits | (ulong)MailMessageSummaryColumn.Size;
					size = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag((ulong)MailMessageSummaryColumn.Size);
				}
			}
		}
		
		public MailMessageFlags OriginalFlags
		{
			get
			{
				VerifyPartialRead((ulong)MailMessageSummaryColumn.OriginalFlags);
				return originalFlags;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageSummaryColumn.OriginalFlags);
				if (value != originalFlags || !isPropertyLoaded)
				{
					modificationBits = modificationBits | (ulong)MailMessageSummaryColumn.OriginalFlags;
					originalFlags = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag((ulong)MailMessageSummaryColumn.OriginalFlags);
				}
			}
		}
		
		/// <summary>
		/// A plain int column: the setter records only whether the whole number changed, not which
		/// bits inside it differ.
		/// </summary>
		public int ModifiedFlagsBits
		{
			get
			{
				VerifyPartialRead((ulong)MailMessageSummaryColumn.ModifiedFlagsBits);
				return modifiedFlagsBits;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageSummaryColumn.ModifiedFlagsBits);
				if (value != modifiedFlagsBits || !isPropertyLoaded)
				{
					modificationBits = modificationBits | (ulong)MailMessageSummaryColumn.ModifiedFlagsBits;
					modifiedFlagsBits = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag((ulong)MailMessageSummaryColumn.ModifiedFlagsBits);
				}
			}
		}
		
		/// <summary>
		/// HasAttachments reads this stored count, not the Attachments sequence, so the two can
		/// disagree until this is set.
		/// </summary>
		public int AttachmentsCount
		{
			get
			{
				VerifyPartialRead((ulong)MailMessageSummaryColumn.AttachmentsCount);
				return attachmentsCount;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageSummaryColumn.AttachmentsCount);
				if (value != attachmentsCount || !isPropertyLoaded)
				{
					modificationBits = modificationBits | (ulong)MailMessageSummaryColumn.AttachmentsCount;
					attachmentsCount = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag((ulong)MailMessageSummaryColumn.AttachmentsCount);
				}
			}
		}
		
		public ClientFlags ClientFlags
		{
			get
			{
				VerifyPartialRead((ulong)MailMessageSummaryColumn.ClientFlags);
				return clientFlags;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageSummaryColumn.ClientFlags);
				if (value != clientFlags || !isPropertyLoaded)
				{
					modificationBits = modificationBits | (ulong)MailMessageSummaryColumn.ClientFlags;
					clientFlags = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag((ulong)MailMessageSummaryColumn.ClientFlags);
				}
			}
		}
		
		public string ThreadUid
		{
			get
			{
				VerifyPartialRead((ulong)MailMessageSummaryColumn.ThreadUid);
				return threadUid;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageSummaryColumn.ThreadUid);
				if (value != threadUid || !isPropertyLoaded)
				{
					modificationBits = modificationBits | (ulong)MailMessageSummaryColumn.ThreadUid;
					threadUid = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag((ulong)MailMessageSummaryColumn.ThreadUid);
				}
			}
		}
		
		public ulong? GmailMessageId
		{
			get
			{
				VerifyPartialRead((ulong)MailMessageSummaryColumn.GmailMessageId);
				return gmailMessageId;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageSummaryColumn.GmailMessageId);
				// This is the same nullable comparison as CopyOf, so changing between null and a
				// number counts as a change.
				if ((value != gmailMessageId) || !isPropertyLoaded)
				{
					modificationBits = modificationBits | (ulong)MailMessageSummaryColumn.GmailMessageId;
					gmailMessageId = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag((ulong)MailMessageSummaryColumn.GmailMessageId);
				}
			}
		}
		
		public string RemoteVersionId
		{
			get
			{
				VerifyPartialRead((ulong)MailMessageSummaryColumn.RemoteVersionId);
				return remoteVersionId;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageSummaryColumn.RemoteVersionId);
				if (value != remoteVersionId || !isPropertyLoaded)
				{
					modificationBits = modificationBits | (ulong)MailMessageSummaryColumn.RemoteVersionId;
					remoteVersionId = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag((ulong)MailMessageSummaryColumn.RemoteVersionId);
				}
			}
		}
		/// <summary>
		/// Reads the fields directly, so no partial-read check runs, and builds the copy through
		/// the internal constructor. The copy gets a null Account and new empty Addresses and
		/// MessageParts, and none of the modification bits are passed on.
		/// </summary>
		public MailMessageSummary ShallowClone() => new
		(
			append,
			copyOf,
			remoteId,
			messageId,
			references,
			inReplyTo,
			contentPreview,
			folderId,
			remoteFolderId,
			subject,
			senderCache,
			toCache,
			utcDate,
			utcDeliveryDate,
			importance,
			size,
			originalFlags,
			modifiedFlagsBits,
			attachmentsCount,
			clientFlags,
			threadUid,
			gmailMessageId,
			remoteVersionId
		);
	}
}
