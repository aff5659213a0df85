/*
 * Keeps an account's local mail cache in step with user actions: it reads and writes message
 * summaries, their addresses and their parts in the account database, and part headers and bodies
 * in a separate part-content database. Copy and move also record a pending MailOperation so the
 * change can later be repeated remotely: copies go through the operation queue, moves are inserted
 * into the MailOperations table. Marking messages deleted pushes a Deleted event to the observer
 * after its commit. Import skips messages whose Message-ID already exists in the destination
 * folder or was already taken earlier in the batch, saves the rest through MailMessageUtils, then
 * wakes the indexer.
 */
using System.IO;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.Exceptions;
using OfficeSuite.Mail.Core.Mime;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Storage;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.Enums;
using OfficeSuite.Mail.Storage.Events;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Core.Tasks;
using OfficeSuite.Organizer.Data;
using System.Reactive.Subjects;
using System.Security.Cryptography.X509Certificates;

namespace OfficeSuite.Mail.Core.Services
{
	/// <summary>
	/// Keeps no state beyond its injected services, and each method works straight against the
	/// stores of the single account passed in, which is also stamped on imported messages and list
	/// ids.
	/// </summary>
	class MailMessageDataService : IMailMessageDataService
	{
		private readonly ILogger logger;
		private readonly IMailAccountDbContext mailAccountDbContext;
		private readonly IMailAccountPartContentDbContext mailAccountPartContentDbContext;
		private readonly Interfaces.IMailOperations mailOperationQueue;
		private readonly MailMessageUtils mailMessageUtils;
		private readonly Account account;
		private readonly IObserver<MailMessagesEventArgs> mailMessagesObserver;
		private readonly MimeMessageUtils mimeMessageUtils;
		private readonly Interfaces.IFailedOutboxMessagesService failedOutboxMessagesService;
		private readonly OfficeSuite.Organizer.Configuration.IGlobalSettings globalSettings;
		private readonly IMailAccountIndexer mailAccountIndexer;

		public MailMessageDataService(IMailAccountDbContext mailAccountDbContext, IMailAccountPartContentDbContext mailAccountPartContentDbContext,
			ILogger logger, Interfaces.IMailOperations mailOperationQueue, MailMessageUtils mailMessageUtils,
			Account account, IObserver<MailMessagesEventArgs> mailMessagesObserver, MimeMessageUtils mimeMessageUtils,
			Interfaces.IFailedOutboxMessagesService failedOutboxMessagesService, OfficeSuite.Organizer.Configuration.IGlobalSettings globalSettings,
			IMailAccountIndexer mailAccountIndexer)
		{
			this.mailAccountDbContext = mailAccountDbContext;
			this.mailAccountPartContentDbContext = mailAccountPartContentDbContext;
			this.logger = logger;
			this.mailOperationQueue = mailOperationQueue;
			this.mailMessageUtils = mailMessageUtils;
			this.account = account;
			this.mailMessagesObserver = mailMessagesObserver;
			this.mimeMessageUtils = mimeMessageUtils;
			this.failedOutboxMessagesService = failedOutboxMessagesService;
			this.globalSettings = globalSettings;
			this.mailAccountIndexer = mailAccountIndexer;
		}

		/// <summary>
		/// Ids are boxed to object because FindWhereIn takes a list of column values.
		/// </summary>
		public IReadOnlyList<IMailMessageSummaryLight> GetMailMessageSummariesLight(IEnumerable<ulong> ids) =>
			mailAccountDbContext.MailMessageSummaries.FindWhereIn(MailMessageSummaryColumn.Id, ids.Cast<object>().ToList());

		// To be used when we move remote messages from one remote folder to another
		public void CloneMessageSummaries(IEnumerable<MoveMessageMetadata> messageMetadatas, ulong sourceRemoteFolderId, ulong destinationRemoteFolderId)
		{
			// Every update and insert below shares this transaction, so nothing is committed
			// unless the loop finishes and Commit runs.
			using var t = mailAccountDbContext.BeginTransaction();
			var tempFolder = mailAccountDbContext.Folders.TempFolder;

			var messageIds = messageMetadatas.Select(m => m.MessageId).ToArray();
			var summaries = mailAccountDbContext.MailMessageSummaries.Find(messageIds);
			var summariesDict = summaries.ToDictionary(m => m.Id);

			foreach (var messageMetadata in messageMetadatas)
			{
				// Metadata whose MessageId has no stored summary is skipped without error.
				if (summariesDict.TryGetValue(messageMetadata.MessageId, out var existingSummary))
				{
					// The existing row now describes the message at its destination remote folder
					// and new UID, while the clone inserted below keeps the source remote folder
					// and old UID in the temp folder.
					existingSummary.RemoteFolderId = destinationRemoteFolderId;
					existingSummary.RemoteId = messageMetadata.NewUniqueId;
					mailAccountDbContext.MailMessageSummaries.Update(existingSummary);

					var clonedSummary = existingSummary.ShallowClone();
					clonedSummary.FolderId = tempFolder.Id;
					clonedSummary.RemoteFolderId = sourceRemoteFolderId;
					// The clone is a separate row, not linked as a copy of the moved message.
					clonedSummary.CopyOf = null;
					clonedSummary.RemoteId = messageMetadata.OldUniqueId;
					mailAccountDbContext.MailMessageSummaries.Insert(clonedSummary);
				}
			}

			t.Commit();
		}

		/// <summary>
		/// Copies summaries, addresses, parts and part contents to a destination folder across two
		/// databases and returns the new summary ids. The loop pairs mailMessageSummaryIds[i] with
		/// copiedIds[i], so it relies on Find returning one summary per requested id, in the same
		/// order as the ids.
		/// </summary>
		private IReadOnlyList<ulong> CopyMailMessageSummariesFull(IReadOnlyList<ulong> mailMessageSummaryIds, ulong destinationFolderId,
			bool copyAttachments)
		{
			// Set inside the using block and read only after both commits.
			IReadOnlyList<ulong> copiedIds = null!;

			using (var t = mailAccountDbContext.BeginTransaction())
			using (var attachmentTransaction = mailAccountPartContentDbContext.BeginTransaction())
			{
				var mailMessageSummaries = mailAccountDbContext.MailMessageSummaries.Find(mailMessageSummaryIds);
				var newSummariesForInsertion = new List<MailMessageSummary>();
				foreach (var item in mailMessageSummaries)
				{
					var newSummary = item.ShallowClone();
					newSummary.FolderId = destinationFolderId;
					// The copy has no remote counterpart yet, so it gets remote folder 0 and no
					// RemoteId, while CopyOf points back to the source row.
					newSummary.RemoteFolderId = 0;
					newSummary.RemoteId = null;
					newSummary.CopyOf = item.Id;
					newSummariesForInsertion.Add(newSummary);
				}

				mailAccountDbContext!.MailMessageSummaries.Insert(newSummariesForInsertion);

				// Reads Id after the bulk Insert, so this relies on Insert setting the new ids on
				// the objects.
				copiedIds = newSummariesForInsertion.Select(s => s.Id).ToArray();

				for (int i = 0; i < mailMessageSummaryIds.Count; i++)
				{
					// Only the Id column is loaded, because Copy needs just the address ids to
					// attach duplicates to copiedIds[i].
					var addresses = mailAccountDbContext.MailMessageAddresses.FindPartialWhereIn(
						MailMessageSummaryAddressColumn.SummaryId, [mailMessageSummaryIds[i]], [MailMessageSummaryAddressColumn.Id]);
					mailAccountDbContext.MailMessageAddresses.Copy(addresses.Select(a => a.Id).ToArray(), copiedIds[i]);

					var messageParts = mailAccountDbContext.MailMessageParts.FindPartialWhereIn(MailMessagePartColumn.SummaryId,
					[mailMessageSummaryIds[i]], [MailMessagePartColumn.Id, MailMessagePartColumn.Types]);
					if (!copyAttachments)
					{
						// When attachments are not wanted, parts flagged Attachment are dropped
						// here, so neither their rows nor their headers and bodies are copied.
						messageParts = [.. messageParts.Where(mp => !mp.Types.HasFlag(MailMessagePartTypes.Attachment))];
					}
					IReadOnlyList<ulong> ids = messageParts.Select(a => a.Id).ToArray();

					// Copy returns the new part ids in the same order as ids; the map built below
					// (old id to new id) lets the header and body rows be copied onto the matching
					// new parts.
					var copiedPartIds = mailAccountDbContext.MailMessageParts.Copy(ids, copiedIds[i]);
					var copiedParts = new Dictionary<ulong, ulong>();
					for (int j = 0; j < ids.Count; j++)
					{
						copiedParts.Add(ids[j], copiedPartIds[j]);
					}

					mailAccountPartContentDbContext.MailMessagePartHeader.Copy(ids, copiedParts);
					mailAccountPartContentDbContext.MailMessagePartBody.Copy(ids, copiedParts);
				}

				// Two separate commits: the summary database first, then the part-content
				// database.
				t.Commit();
				attachmentTransaction.Commit();
			}

			return copiedIds;
		}

		public void CopyMessagesTo(ulong sourceFolderId, ulong destinationFolderId, IReadOnlyList<ulong> messageIds, bool copyAttachments)
		{
			// An empty id list does nothing: no rows are copied and no operation is queued.
			if (messageIds.Any())
			{
				using var bp = new PerformanceMonitor(logger, "Copy operation monitor batch items");
				var batch = new MailOperation()
				{
					OperationType = OperationTypes.MessageCopy,
					SourceFolderId = sourceFolderId,
					DestinationFolderId = destinationFolderId
				};
				var copiedIds = CopyMailMessageSummariesFull(messageIds, destinationFolderId, copyAttachments).ToList();
				// The queued operation lists the ids of the new copies, not the sources, joined
				// with '|' (copies 41 and 42 give "41|42").
				batch.MessageIds = string.Join("|", copiedIds);

				mailOperationQueue.Enqueue(batch);
			}
		}

		public void MarkAllMessagesAsRead(ulong folderId)
		{
			// Sets Seen on every summary in the folder within one transaction; an empty folder
			// commits an empty update.
			using var t = mailAccountDbContext.BeginTransaction();
			var mailSummariesToMarkAsRead = mailAccountDbContext.MailMessageSummaries.Find(MailMessageSummaryColumn.FolderId, folderId);
			mailSummariesToMarkAsRead.ForEach(message => MailItemFlagsHelper.SetFlags(message, MailMessageFlags.Seen));
			mailAccountDbContext.MailMessageSummaries.Update(mailSummariesToMarkAsRead);
			t.Commit();
		}

		public void MarkMessagesAsDeleted(IEnumerable<ulong> messageIds, ulong folderId)
		{
			IReadOnlyList<MailMessageSummary> deletedMessages;
			// messageIds is enumerated here and again in the query below, so a lazy sequence is
			// evaluated twice.
			logger.LogInfo($"{GetType()}.{nameof(MarkMessagesAsDeleted)} folderId={folderId}, messageCount={messageIds.Count()}");

			using (var t = mailAccountDbContext.BeginTransaction())
			{
				deletedMessages = mailAccountDbContext.MailMessageSummaries.FindWhereIn(MailMessageSummaryColumn.Id, [.. messageIds.Cast<object>()]);
				deletedMessages.ForEach(message => MailItemFlagsHelper.SetFlags(message, MailMessageFlags.Deleted));
				mailAccountDbContext.MailMessageSummaries.Update(deletedMessages);
				t.Commit();
			}

			// The event is raised only after the commit and only if at least one id matched a row.
			if (deletedMessages.Any())
			{
				mailMessagesObserver.OnNext(new()
				{
					EventType = MailMessageEventType.Deleted,
					Messages = deletedMessages
				});
			}
		}

		public void MoveMessagesTo(ulong sourceFolderId, ulong destinationFolderId, IEnumerable<ulong> messageIds)
		{
			if (messageIds.Any())
			{
				var batch = new MailOperation()
				{
					SourceFolderId = sourceFolderId,
					DestinationFolderId = destinationFolderId,
					OperationType = OperationTypes.MessageMove
				};
				// Rows keep their ids when moved, so the operation lists the same ids the caller
				// passed.
				batch.MessageIds = string.Join("|", messageIds);
				// The folder change and the pending move operation are committed together in one
				// transaction.
				using (var t = mailAccountDbContext.BeginTransaction())
				{
					var mailMessagesToMove = mailAccountDbContext.MailMessageSummaries.FindWhereIn(MailMessageSummaryColumn.Id, [.. messageIds]);
					mailMessagesToMove.ForEach(m =>
					{
						m.FolderId = destinationFolderId;
					});
					mailAccountDbContext.MailMessageSummaries.Update(mailMessagesToMove);
					mailAccountDbContext.MailOperations.Insert(batch);
					t.Commit();
				}
			}
		}

		/// <summary>
		/// Returns the drafts folder id, or 0 when there is no drafts folder or no such message.
		/// The message loses Seen, gains Draft and has Append set, as imported messages do.
		/// </summary>
		public ulong MoveToDrafts(ulong messageId)
		{
			ulong draftsFolderId = 0;
			// If several folders count as drafts, the first one found is used.
			var draftsFolder = mailAccountDbContext.Folders.AsEnumerable().Where(f => f.IsDrafts()).FirstOrDefault();
			if (draftsFolder != null)
			{
				var draftMessage = mailAccountDbContext.MailMessageSummaries.Find(messageId);
				if (draftMessage != null)
				{
					draftMessage.FolderId = draftsFolder.Id;
					draftMessage.ClearFlags(MailMessageFlags.Seen);
					draftMessage.SetFlags(MailMessageFlags.Draft);
					draftMessage.Append = true;

					mailAccountDbContext.MailMessageSummaries.Update(draftMessage);
					draftsFolderId = draftsFolder.Id;
				}
			}

			return draftsFolderId;
		}

		public MailMessageSummary? GetMessageSummary(ulong messageId) => mailAccountDbContext.MailMessageSummaries.Find(messageId);

		/// <summary>
		/// Runs without an explicit transaction; ids with no row are ignored.
		/// </summary>
		public void SetFlags(IEnumerable<ulong> messageIds, MailMessageFlags flagsToSet)
		{
			var mailSummariesToFlag = mailAccountDbContext.MailMessageSummaries.FindWhereIn(MailMessageSummaryColumn.Id, [.. messageIds]);
			mailSummariesToFlag.ForEach(m => m.SetFlags(flagsToSet));
			mailAccountDbContext.MailMessageSummaries.Update(mailSummariesToFlag);
		}

		public void ClearFlags(IEnumerable<ulong> messageIds, MailMessageFlags flagsToClear)
		{
			var mailSummariesToClearFlags = mailAccountDbContext.MailMessageSummaries.FindWhereIn(MailMessageSummaryColumn.Id, [.. messageIds]);
			mailSummariesToClearFlags.ForEach(m => m.ClearFlags(flagsToClear));
			mailAccountDbContext.MailMessageSummaries.Update(mailSummariesToClearFlags);
		}

	    /// <summary>
	    /// Loads only Id and ClientFlags, then sets before clearing, so a flag named in both ends
	    /// up cleared: flags 0b01 with set 0b10 and clear 0b10 gives 0b11 then 0b01.
	    /// </summary>
	    public void UpdateClientFlags(IEnumerable<ulong> messageIds, ClientFlags flagsToSet, ClientFlags flagsToClear)
		{
			var mailSummariesToClearFlags = mailAccountDbContext.MailMessageSummaries.FindPartialWhereIn(MailMessageSummaryColumn.Id, [.. messageIds],
				[MailMessageSummaryColumn.Id, MailMessageSummaryColumn.ClientFlags]);

			mailSummariesToClearFlags.ForEach(m =>
			{
				m.ClientFlags |= flagsToSet;
				m.ClientFlags &= ~flagsToClear;
			});

			mailAccountDbContext.MailMessageSummaries.Update(mailSummariesToClearFlags);
		}

		/// <summary>
		/// An id with no row is a no-op.
		/// </summary>
		public void DeleteMessage(ulong messageId)
		{
			var mailSummaryToDelete = mailAccountDbContext.MailMessageSummaries.Find(messageId);
			if (mailSummaryToDelete != null)
			{
				mailAccountDbContext.MailMessageSummaries.Delete(mailSummaryToDelete);
			}
		}

		/// <summary>
		/// Returns the outbox folder id, or 0 when nothing was moved. SingleOrDefault throws if
		/// more than one folder counts as the outbox.
		/// </summary>
		public ulong MoveToOutbox(ulong messageId)
		{
			ulong outboxFolderId = 0;
			var sourceOutboxFolder = mailAccountDbContext.Folders.AsEnumerable().Where(f => f.IsOutbox()).SingleOrDefault();
			if (sourceOutboxFolder != null)
			{
				var sourceMailMessage = mailAccountDbContext.MailMessageSummaries.Find(messageId);
				if (sourceMailMessage != null)
				{
					sourceMailMessage.FolderId = sourceOutboxFolder.Id;
					sourceMailMessage.ClearFlags(MailMessageFlags.Seen);
					mailAccountDbContext.MailMessageSummaries.Update(sourceMailMessage);

					outboxFolderId = sourceOutboxFolder.Id;
				}
			}

			return outboxFolderId;
		}

		/// <summary>
		/// Returns the folder holding the message, or 0 when the id has no row.
		/// </summary>
		public ulong SetAnsweredFlag(ulong messageId)
		{
			ulong destinationFolderId = 0;
			var summary = mailAccountDbContext.MailMessageSummaries.Find(messageId);
			if (summary != null)
			{
				summary.SetFlags(MailMessageFlags.Answered);
				mailAccountDbContext.MailMessageSummaries.Update(summary);
				destinationFolderId = summary.FolderId;
			}

			return destinationFolderId;
		}

		/// <summary>
		/// Same pattern as SetAnsweredFlag, with the Forwarded flag.
		/// </summary>
		public ulong SetForwardedFlag(ulong messageId)
		{
			ulong destinationFolderId = 0;
			var summary = mailAccountDbContext.MailMessageSummaries.Find(messageId);
			if (summary != null)
			{
				summary.SetFlags(MailMessageFlags.Forwarded);
				mailAccountDbContext.MailMessageSummaries.Update(summary);
				destinationFolderId = summary.FolderId;
			}

			return destinationFolderId;
		}

		/// <summary>
		/// Only a message whose CombinedFlags include Draft is marked; its own folder is not
		/// checked, and the result is the drafts folder id, or 0 when nothing was marked.
		/// </summary>
		public ulong MarkDraftAsDeleted(ulong draftMessageId)
		{
			ulong destinationFolderId = 0;
			var draftsFolder = mailAccountDbContext.Folders.AsEnumerable().Where(f => f.IsDrafts()).FirstOrDefault();
			if (draftsFolder != null)
			{
				var sendMessageSummary = mailAccountDbContext.MailMessageSummaries.Find(draftMessageId);
				if (sendMessageSummary != null && sendMessageSummary.CombinedFlags.HasFlag(MailMessageFlags.Draft))
				{
					sendMessageSummary.SetFlags(MailMessageFlags.Deleted);
					mailAccountDbContext.MailMessageSummaries.Update(sendMessageSummary);

					destinationFolderId = draftsFolder.Id;

					logger.LogInfo("MailMessageDataService.MarkDraftsAsDeleted: Marked draft message with Id=" + sendMessageSummary?.Id + " as deleted.");
				}
			}

			return destinationFolderId;
		}

		/// <summary>
		/// Addresses are attached only when the summary exists; otherwise null is returned.
		/// </summary>
		public MailMessageSummary? GetWithAddresses(ulong summaryId)
		{
			var summary = mailAccountDbContext.MailMessageSummaries.Find(summaryId);
			if (summary != null)
			{
				var messageParts = mailAccountDbContext.MailMessageAddresses.Find(MailMessageSummaryAddressColumn.SummaryId, summaryId).ToList();
				summary.Addresses = messageParts;
			}
			return summary;
		}

		public MailMessageSummary? GetWithAddressesAndBodies(ulong summaryId)
		{
			var summary = GetWithAddresses(summaryId);

			if (summary != null)
			{
				// Keeps only plain-text and HTML parts; when none match, MessageParts is left as
				// GetWithAddresses returned it.
				var messageParts = mailAccountDbContext.MailMessageParts.Find(MailMessagePartColumn.SummaryId, summaryId)
										.Where(part => part.Types.HasFlag(MailMessagePartTypes.TextPlain) ||
														part.Types.HasFlag(MailMessagePartTypes.TextHtml));

				if (messageParts.Any())
				{
					summary.MessageParts = [.. messageParts];
				}
			}

			return summary;
		}

		public MailMessageSummary? GetWithAddressesAndParts(ulong summaryId)
		{
			var summary = GetWithAddresses(summaryId);

			if (summary != null)
			{
				// Unlike GetWithAddressesAndBodies, every part is attached, attachments included.
				var messageParts = mailAccountDbContext.MailMessageParts.Find(MailMessagePartColumn.SummaryId, summaryId);
				if (messageParts.Any())
				{
					summary.MessageParts = messageParts.ToList();
				}
			}

			return summary;
		}

		/// <summary>
		/// Replaces the header and body of copiedPartId with those of partId: the old content is
		/// deleted first so the copy does not add a second header or body.
		/// </summary>
		public void CopyMailMessagePartHeaderAndBody(ulong partId, ulong copiedPartId)
		{
			using (var t = mailAccountPartContentDbContext.BeginTransaction())
			{
				mailAccountPartContentDbContext.MailMessagePartHeader.DeleteByPartId(copiedPartId);
				mailAccountPartContentDbContext.MailMessagePartBody.DeleteByPartId(copiedPartId);

				ulong[] originalIds = [partId];
				Dictionary<ulong, ulong> idsMap = new() { { partId, copiedPartId } };
				
				mailAccountPartContentDbContext.MailMessagePartHeader.Copy(originalIds, idsMap);
				mailAccountPartContentDbContext.MailMessagePartBody.Copy(originalIds, idsMap);
				
				t.Commit();
			}
		}

		public void DeleteFailedOutboxMessage(ulong messageId)
		{
			failedOutboxMessagesService.RemoveFailedOutboxMessageId(messageId);
		}

		public ulong GetCount(ulong folderId) => mailAccountDbContext.MailMessageSummaries.GetCountByFolderId(folderId);

		public bool MessageExists(ulong messageId) => mailAccountDbContext.MailMessageSummaries.MessageExists(messageId);

		public Stream GetMimeMessageStream(ulong messageId) => mailMessageUtils.BuildMimeMessageStream(messageId);

		/// <summary>
		/// The summary is inserted first so its Id can be stamped on each address and part; each
		/// part is inserted before its header and body take part.Id. Only the header and body
		/// inserts run inside a transaction, one per part.
		/// </summary>
		public void SaveMessage(MailMessageSummary mailMessage)
		{
			mailAccountDbContext.MailMessageSummaries.Insert(mailMessage);

			foreach (var address in mailMessage.Addresses)
			{
				address.SummaryId = mailMessage.Id;
				mailAccountDbContext.MailMessageAddresses.Insert(address);
			}

			foreach (var part in mailMessage.MessageParts)
			{
				part.SummaryId = mailMessage.Id;
				mailAccountDbContext.MailMessageParts.Insert(part);

				part.Header.PartId = part.Id;
				part.Body.PartId = part.Id;
				using (var transaction = mailAccountPartContentDbContext.BeginTransaction())
				{
					mailAccountPartContentDbContext.MailMessagePartHeader.Insert(part.Header);
					mailAccountPartContentDbContext.MailMessagePartBody.Insert(part.Body);
					transaction.Commit();
				}
			}
		}

		/// <summary>
		/// Removes every address row of the message.
		/// </summary>
		public void DeleteMailAddresses(ulong mailMessageId)
		{
			var summaryAddresses = mailAccountDbContext.MailMessageAddresses.Find(MailMessageSummaryAddressColumn.SummaryId, mailMessageId);
			mailAccountDbContext.MailMessageAddresses.Delete(summaryAddresses);
		}

		public void InsertMailAddress(ulong mailMessageId, MailMessageSummaryAddress address)
		{
			// Loads only the Id column to confirm the summary exists; when it does not, the
			// address is silently not inserted.
			var summary = mailAccountDbContext.MailMessageSummaries.FindPartial(MailMessageSummaryColumn.Id, mailMessageId, [MailMessageSummaryColumn.Id]).FirstOrDefault();
			if (summary != null)
			{
				address.SummaryId = summary.Id;
				mailAccountDbContext.MailMessageAddresses.Insert(address);
			}
		}

		public void UpdateMailAddress(ulong mailMessageId, MailMessageSummaryAddress address)
		{
			// Same existence check as InsertMailAddress, followed by an update instead of an
			// insert.
			var summary = mailAccountDbContext.MailMessageSummaries.FindPartial(MailMessageSummaryColumn.Id, mailMessageId, [MailMessageSummaryColumn.Id]).FirstOrDefault();
			if (summary != null)
			{
				address.SummaryId = summary.Id;
				mailAccountDbContext.MailMessageAddresses.Update(address);
			}
		}

		public void UpdateSummary(MailMessageSummary mailSummary)
		{
			mailAccountDbContext.MailMessageSummaries.Update(mailSummary);
		}

		/// <summary>
		/// The stream is disposed in every case. Returns null when the factory yields no summary.
		/// The summary is saved first, then the parts read from the parsed MIME message are saved
		/// against it.
		/// </summary>
		public IMailMessageSummary? SaveStreamAsSummary(Stream contentStream)
		{
			IMailMessageSummary? message = null;

			using (contentStream)
			using (var mimeMessage = MimeKit.MimeMessage.Load(contentStream))
			{
				if (mimeMessage != null)
				{
					var summary = BaseEntityFactory.CreateMailMessageSummary(account, mimeMessage, globalSettings.CalendarContentTypes);
					if (summary != null)
					{
						mailMessageUtils.SaveCacheMessagesWithAddressesAndParts([summary], default);

						var parts = mimeMessageUtils.CreateMessagePartMetadatas(mimeMessage).ToList();
						mailMessageUtils.SaveMessageParts(parts, summary);
						message = summary;
					}
				}
			}

			return message;
		}

		public IEnumerable<IMailMessageSummaryLight> GetMailMessageSummariesByFolderId(ulong folderId) =>
			mailAccountDbContext.MailMessageSummaries.Find(MailMessageSummaryColumn.FolderId, folderId);

		public IEnumerable<IMailMessageSummaryLight> GetUnreadMailMessageSummariesByFolderId(ulong folderId) =>
			mailAccountDbContext.MailMessageSummaries.GetUnreadMessagesByFolderId(folderId);

		public Dictionary<ListItemId, IMailMessageSummaryLight> GetMailMessageSummariesData(IReadOnlyList<ulong> uniqueItemIds)
		{
			// The id is cast to int without a checked context, so an id above int.MaxValue wraps:
			// 2147483648 becomes -2147483648.
			return mailAccountDbContext.MailMessageSummaries.Find(uniqueItemIds)
				.ToDictionary(
					message => new ListItemId(account, (int)message.Id),
					message => (IMailMessageSummaryLight)message
				);
		}

		public List<IComparable[]>? GetMailMessageSummaries(SortProperty[] sortProperties, string where)
		{
			return mailAccountDbContext.MailMessageSummaries.GetMailMessageSummaries(sortProperties, where);
		}

		public IReadOnlyList<MailMessageSummary> GetMailMessageSummaries(IReadOnlyList<ulong> messageIds) => mailAccountDbContext.MailMessageSummaries.Find(messageIds);

		public IEnumerable<MailMessageSummary> GetMailMessagesPartial(IReadOnlyList<ulong> ids, IReadOnlyList<MailMessageSummaryColumn> columnsToLoad)
			=> mailAccountDbContext.MailMessageSummaries.FindPartial(ids, columnsToLoad);

		public IEnumerable<MailMessageSummaryAddress> GetAddresses(ulong messageId, MailMessageSummaryAddressTypes type)
			=> mailAccountDbContext.MailMessageAddresses.Find(MailMessageSummaryAddressColumn.SummaryId, messageId, Organizer.Common.Enums.LogicalOperator.And, MailMessageSummaryAddressColumn.Type, type);

		/// <summary>
		/// Keeps an id when it is null or empty or not already present in the folder; duplicates in
		/// the input are kept, so ["a", "a", ""] with no existing ids returns all three, and
		/// ImportMessages removes the repeats.
		/// </summary>
		public IReadOnlyList<string> GetMessageIdsForImport(HashSet<string> existingMessageIds, IEnumerable<string> messageIds, ulong destinationFolderId)
		{
			List<string> messageIdsForImport = [];

			foreach (var messageId in messageIds)
			{
				if (string.IsNullOrEmpty(messageId) || !existingMessageIds.Contains(messageId))
				{
					messageIdsForImport.Add(messageId);
				}
			}

			return messageIdsForImport;
		}

		/// <summary>
		/// Imports each message with no Message-ID, and each message whose Message-ID is new to the
		/// folder and not yet seen in this batch. Progress rises by one per message, imported or
		/// skipped, and WakeUp receives the Id of every message in the list.
		/// </summary>
		public void ImportMessages(List<MailMessageSummary> mailMessages, ulong destinationFolderId, IProgressReportObserver progressReportObserver)
		{
			if (mailMessages.Any())
			{
				var existingMessageIds = GetMessageIds(destinationFolderId);
				var newMessageIdsForImport = GetMessageIdsForImport(existingMessageIds, mailMessages.Select(x => x.MessageId), destinationFolderId);

				// Stops a second message with the same Message-ID in one batch: ids "x", "x", ""
				// with "x" absent from the folder save the first "x" and "", skip the second "x",
				// and raise progress by 3.
				HashSet<string?> messageIdsProccessed = [];
				foreach (var mailMessage in mailMessages)
				{
					// newMessageIdsForImport is a list, so each Contains check scans it.
					if (string.IsNullOrEmpty(mailMessage.MessageId) ||
						(newMessageIdsForImport.Contains(mailMessage.MessageId) && !messageIdsProccessed.Contains(mailMessage.MessageId)))
					{
						if (!string.IsNullOrEmpty(mailMessage.MessageId))
						{
							messageIdsProccessed.Add(mailMessage.MessageId);
						}
						// Imported messages are bound to this account and the destination folder
						// before they are saved.
						mailMessage.Account = account;
						mailMessage.FolderId = destinationFolderId;
						mailMessage.Append = true;

						mailMessageUtils.SaveCacheMessagesWithAddressesAndParts([mailMessage], default);
						mailMessageUtils.SaveMessagePartContents([.. mailMessage.MessageParts], mailMessage);
					}
					progressReportObserver.IncreaseProgress(1);
				}

				mailAccountIndexer.WakeUp([.. mailMessages.Select(m => m.Id)]);
			}
		}

		/// <summary>
		/// Gives the set of Message-ID strings already in the folder, which ImportMessages compares
		/// incoming messages against.
		/// </summary>
		public HashSet<string> GetMessageIds(ulong folderId) => mailAccountDbContext.MailMessageSummaries.GetMessageIdsByFolderId(folderId);
	}
}
