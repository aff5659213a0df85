/*
 * Fills in body parts for local message summaries from MailKit summaries already fetched from the
 * server. Each requested index is mapped to a remote UID string, which is used to find the
 * matching local and remote message. When the local message has no parts yet, the remote body
 * structure is walked with MessagePartVisitor and the parts are saved through MailMessageUtils.
 */
using MailKit;
using MailKit.Net.Imap;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Mime;
using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Core.Imap;

internal class PartialMessageDownloader : BaseMessageDownloader, IMessageDownloader
{
	private readonly MailMessageUtils mailMessageUtils;

	public PartialMessageDownloader(ILogger logger, MailMessageUtils mailMessageUtils) : base(logger)
	{
		this.mailMessageUtils = mailMessageUtils;
	}

	public void FetchMessageBodies(
		List<MailMessageSummary> localMessages,
		List<IMessageSummary> remoteMessages,
		List<int> indexes,
		ImapFolder remoteFolder,
		Dictionary<int, string> indexToUniqueIdMap,
		Action<IEnumerable<MailMessageSummary>>? messageDownloadCompletedCallback,
		CancellationToken cancellationToken = default,
		CancellationToken shutdownToken = default)
	{
		var downloadedMessageSummaries = new List<MailMessageSummary>();

		foreach (var index in indexes)
		{
			// Throws KeyNotFoundException if an index has no entry in the map.
			var uniqueId = indexToUniqueIdMap[index];
			var localMessage = localMessages.FirstOrDefault(m => m.RemoteId == uniqueId);
			var remoteMessage = remoteMessages.FirstOrDefault(r => r.UniqueId.Id.ToString() == uniqueId);

			if (localMessage == null || remoteMessage == null)
			{
				continue;
			}

			// Fetch message bodies if not already downloaded
			if (localMessage.MessageParts == null || localMessage.MessageParts.Count() == 0)
			{
				var messageParser = new Core.Mime.MessagePartVisitor();
				messageParser.Visit(remoteMessage.Body);
				var messageParts = messageParser.MessageParts.ToList();

				mailMessageUtils.SaveMessageParts(messageParts, localMessage);

				cancellationToken.ThrowIfCancellationRequested();

				downloadedMessageSummaries.Add(localMessage);
			}

			if (messageDownloadCompletedCallback != null)
			{
				// Runs once per matching index, each time with the same growing list of messages
				// downloaded so far.
				messageDownloadCompletedCallback(downloadedMessageSummaries);
			}
		}
	}

	private void CheckVisitors(int index, RemoteFolder remoteFolder, MessagePartVisitor messagePartVisitor)
	{
	}
}
