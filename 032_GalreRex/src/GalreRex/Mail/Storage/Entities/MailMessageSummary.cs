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
	/// <summary>
	/// Stored message summary; every scalar field has its own bit, shared by the partial-read flags
	/// and by modificationBits, so each setter marks only its own field for saving.
	/// </summary>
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
		public Account Account
		{
			get;
			set;
		}
		/// <summary>
		/// Computed on every read from the current flag values, so it is never stored or marked as
		/// modified.
		/// </summary>
		public MailMessageFlags CombinedFlags => MailItemFlagsHelper.CalculateCombinedFlags(this);
		
		public string Subject
		{
			get
			{
				VerifyPartialRead(1024);
				return subject;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded(1024);
				// A write to a field that was never loaded is always recorded, even when the value
				// matches the default, so the loaded value is replaced rather than silently kept.
				if (value != subject || !isPropertyLoaded)
				{
					modificationBits = modificationBits | 1024;
					// Null is stored as an empty string, so the getter never returns null; writing
					// null over an empty subject still counts as a change because the comparison
					// sees null against empty.
					subject = value ?? string.Empty;
					// Once written, the field counts as loaded and later reads no longer fail the
					// partial-read check.
					if (!isPropertyLoaded)
						ClearPartialReadFlag(1024);
				}
			}
		}
		public string SenderCache
		{
			get
			{
				VerifyPartialRead(2048);
				return senderCache;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded(2048);
				if (value != senderCache || !isPropertyLoaded)
				{
					modificationBits = modificationBits | 2048;
					senderCache = value ?? string.Empty;
					if (!isPropertyLoaded)
						ClearPartialReadFlag(2048);
				}
			}
		}
		public string ToCache
		{
			get
			{
				VerifyPartialRead(4096);
				return toCache;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded(4096);
				if (value != toCache || !isPropertyLoaded)
				{
					modificationBits = modificationBits | 4096;
					toCache = value ?? string.Empty;
					if (!isPropertyLoaded)
						ClearPartialReadFlag(4096);
				}
			}
		}
		
		public DateTime LocalDate => UtcDate.ToLocalTime();
		public DateTime LocalDeliveryDate => UtcDeliveryDate.ToLocalTime();
		public bool HasAttachments => AttachmentsCount > 0;
		/// <summary>
		/// HTML is preferred; the result is null when the message has neither an HTML nor a
		/// plain-text body.
		/// </summary>
		public MailMessagePart Body => HtmlBody ?? PlainTextBody;
		public MailMessagePart PlainTextBody => PlainTextBodies.FirstOrDefault();
		public MailMessagePart HtmlBody => HtmlBodies.FirstOrDefault();
		private IEnumerable<MailMessagePart> PlainTextBodies => Bodies.Where(p => p.Types.HasFlag(MailMessagePartTypes.TextPlain));
		private IEnumerable<MailMessagePart> HtmlBodies => Bodies.Where(p => p.Types.HasFlag(MailMessagePartTypes.TextHtml));
		/// <summary>
		/// Attachment parts are excluded even when marked as body, and ordering by Id makes the
		/// first HTML or plain-text body stable.
		/// </summary>
		public IEnumerable<MailMessagePart> Bodies => MessageParts
			.Where(p => p.Types.HasFlag(MailMessagePartTypes.Text) && !p.Types.HasFlag(MailMessagePartTypes.Attachment))
			.OrderBy(p => p.Id);
		
		/// <summary>
		/// Extra HTML or plain-text bodies beyond the first of each kind; they are listed with
		/// Attachments so they stay reachable.
		/// </summary>
		private IEnumerable<MailMessagePart> NonDisplayedBodies => HtmlBodies.Union(PlainTextBodies).Except(new[] { HtmlBody, PlainTextBody });
		/// <summary>
		/// Body parts that are neither HTML nor plain text, for example a body with only the IsBody
		/// flag.
		/// </summary>
		public IEnumerable<MailMessagePart> StaticBodies => Bodies.Except(PlainTextBodies).Except(HtmlBodies);

		public ICollection<MailMessageSummaryAddress> Addresses
		{
			get;
			// The given sequence is copied into a new list, so later changes to the caller's
			// collection do not reach this summary.
			set => field = value.ToList(); // copy provided data to the own storage
		} = new List<MailMessageSummaryAddress>();

		public ICollection<MailMessagePart> MessageParts
		{
			get;
			// Unlike Addresses, the given collection is kept as is, so it is shared with the
			// caller.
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
		/// Each list filters Addresses by role; one address may appear in several only if it was
		/// stored once per role.
		/// </summary>
		public IEnumerable<MailMessageSummaryAddress>? From     => Addresses?.Where(a => a.Type == MailMessageSummaryAddressTypes.From);
		public IEnumerable<MailMessageSummaryAddress>? Sender   => Addresses?.Where(a => a.Type == MailMessageSummaryAddressTypes.Sender);
		public IEnumerable<MailMessageSummaryAddress>? To       => Addresses?.Where(a => a.Type == MailMessageSummaryAddressTypes.To);
		public IEnumerable<MailMessageSummaryAddress>? Cc       => Addresses?.Where(a => a.Type == MailMessageSummaryAddressTypes.Cc);
		public IEnumerable<MailMessageSummaryAddress>? Bcc      => Addresses?.Where(a => a.Type == MailMessageSummaryAddressTypes.Bcc);
		public IEnumerable<MailMessageSummaryAddress>? ReplyTo  => Addresses?.Where(a => a.Type == MailMessageSummaryAddressTypes.ReplyTo);
		#endregion

		/// <summary>
		/// Fills fields directly without setting modification bits, so an instance built here has
		/// no pending changes.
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
		/// Parameterless constructor, which leaves the string fields empty and the rest at their
		/// defaults.
		/// </summary>
		public MailMessageSummary()
		{
		}

		public bool Append
		{
			get
			{
				VerifyPartialRead(2);
				return append;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded(2);
				if (value != append || !isPropertyLoaded)
				{
					modificationBits = modificationBits | 2;
					append = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag(2);
				}
			}
		}
		
		public ulong? CopyOf
		{
			get
			{
				VerifyPartialRead(4);
				return copyOf;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded(4);
				// Comparing nullable values treats null and a value as different, so clearing
				// CopyOf is recorded as a change.
				if ((value != copyOf) || !isPropertyLoaded)
				{
					modificationBits = modificationBits | 4;
					copyOf = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag(4);
				}
			}
		}
		
		public string RemoteId
		{
			get
			{
				VerifyPartialRead(8);
				return remoteId;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded(8);
				if (value != remoteId || !isPropertyLoaded)
				{
					modificationBits = modificationBits | 8;
					// Unlike Subject, null is stored as is here.
					remoteId = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag(8);
				}
			}
		}
		
		public string MessageId
		{
			get
			{
				VerifyPartialRead(16);
				return messageId;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded(16);
				if (value != messageId || !isPropertyLoaded)
				{
					modificationBits = modificationBits | 16;
					messageId = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag(16);
				}
			}
		}
		
		public string References
		{
			get
			{
				VerifyPartialRead(32);
				return references;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded(32);
				if (value != references || !isPropertyLoaded)
				{
					modificationBits = modificationBits | 32;
					references = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag(32);
				}
			}
		}
		
		public string InReplyTo
		{
			get
			{
				VerifyPartialRead(64);
				return inReplyTo;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded(64);
				if (value != inReplyTo || !isPropertyLoaded)
				{
					modificationBits = modificationBits | 64;
					inReplyTo = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag(64);
				}
			}
		}
		
		public string ContentPreview
		{
			get
			{
				VerifyPartialRead(128);
				return contentPreview;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded(128);
				if (value != contentPreview || !isPropertyLoaded)
				{
					modificationBits = modificationBits | 128;
					contentPreview = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag(128);
				}
			}
		}
		
		public ulong FolderId
		{
			get
			{
				VerifyPartialRead(256);
				return folderId;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded(256);
				if (value != folderId || !isPropertyLoaded)
				{
					modificationBits = modificationBits | 256;
					folderId = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag(256);
				}
			}
		}
		
		public ulong RemoteFolderId
		{
			get
			{
				VerifyPartialRead(512);
				return remoteFolderId;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded(512);
				if (value != remoteFolderId || !isPropertyLoaded)
				{
					modificationBits = modificationBits | 512;
					remoteFolderId = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag(512);
				}
			}
		}
		
		public DateTime UtcDate
		{
			get
			{
				VerifyPartialRead(8192);
				return utcDate;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded(8192);
				if (value != utcDate || !isPropertyLoaded)
				{
					modificationBits = modificationBits | 8192;
					utcDate = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag(8192);
				}
			}
		}
		
		public DateTime UtcDeliveryDate
		{
			get
			{
				VerifyPartialRead(16384);
				return utcDeliveryDate;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded(16384);
				if (value != utcDeliveryDate || !isPropertyLoaded)
				{
					modificationBits = modificationBits | 16384;
					utcDeliveryDate = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag(16384);
				}
			}
		}
		
		public MailImportance Importance
		{
			get
			{
				VerifyPartialRead(32768);
				return importance;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded(32768);
				if (value != importance || !isPropertyLoaded)
				{
					modificationBits = modificationBits | 32768;
					importance = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag(32768);
				}
			}
		}
		
		public ulong Size
		{
			get
			{
				VerifyPartialRead(65536);
				return size;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded(65536);
				if (value != size || !isPropertyLoaded)
				{
					modificationBits = modificationBits | 65536;
					size = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag(65536);
				}
			}
		}
		
		public MailMessageFlags OriginalFlags
		{
			get
			{
				VerifyPartialRead(131072);
				return originalFlags;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded(131072);
				if (value != originalFlags || !isPropertyLoaded)
				{
					modificationBits = modificationBits | 131072;
					originalFlags = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag(131072);
				}
			}
		}
		
		/// <summary>
		/// Raw bit mask kept beside OriginalFlags; CombinedFlags is worked out from both.
		/// </summary>
		public int ModifiedFlagsBits
		{
			get
			{
				VerifyPartialRead(262144);
				return modifiedFlagsBits;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded(262144);
				if (value != modifiedFlagsBits || !isPropertyLoaded)
				{
					modificationBits = modificationBits | 262144;
					modifiedFlagsBits = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag(262144);
				}
			}
		}
		
		public int AttachmentsCount
		{
			get
			{
				VerifyPartialRead(524288);
				return attachmentsCount;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded(524288);
				if (value != attachmentsCount || !isPropertyLoaded)
				{
					modificationBits = modificationBits | 524288;
					attachmentsCount = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag(524288);
				}
			}
		}
		
		public ClientFlags ClientFlags
		{
			get
			{
				VerifyPartialRead(1048576);
				return clientFlags;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded(1048576);
				if (value != clientFlags || !isPropertyLoaded)
				{
					modificationBits = modificationBits | 1048576;
					clientFlags = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag(1048576);
				}
			}
		}
		
		public string ThreadUid
		{
			get
			{
				VerifyPartialRead(2097152);
				return threadUid;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded(2097152);
				if (value != threadUid || !isPropertyLoaded)
				{
					modificationBits = modificationBits | 2097152;
					threadUid = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag(2097152);
				}
			}
		}
		
		public ulong? GmailMessageId
		{
			get
			{
				VerifyPartialRead(4194304);
				return gmailMessageId;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded(4194304);
				if ((value != gmailMessageId) || !isPropertyLoaded)
				{
					modificationBits = modificationBits | 4194304;
					gmailMessageId = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag(4194304);
				}
			}
		}
		
		public string RemoteVersionId
		{
			get
			{
				VerifyPartialRead(8388608);
				return remoteVersionId;
			}
			set
			{
				OnBeforeSetterInvoked();
				var isPropertyLoaded = IsPropertyLoaded(8388608);
				if (value != remoteVersionId || !isPropertyLoaded)
				{
					modificationBits = modificationBits | 8388608;
					remoteVersionId = value;
					if (!isPropertyLoaded)
						ClearPartialReadFlag(8388608);
				}
			}
		}
		/// <summary>
		/// Copies only the stored scalar fields through the internal constructor; Account,
		/// Addresses and MessageParts are not carried over, and the copy has no modification bits
		/// set.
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
