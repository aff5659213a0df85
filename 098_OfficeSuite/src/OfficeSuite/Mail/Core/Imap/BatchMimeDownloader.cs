using MailKit;
using MailKit.Net.Imap;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Mime;
using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Core.Imap;

/// <summary>
/// Downloads the whole MIME message of each chosen remote message and stores it as the local
/// message's parts, with their encoded headers and bodies; the messages stored are reported once the
/// batch is done (also when it is cancelled part way).
/// </summary>
internal class BatchMimeDownloader : BaseMessageDownloader, IMessageDownloader
{
	private readonly MailMessageUtils mailMessageUtils;
	private readonly MimeMessageUtils mimeMessageUtils;

	public BatchMimeDownloader(ILogger logger, MailMessageUtils mailMessageUtils, MimeMessageUtils mimeMessageUtils) : base(logger)
	{
		this.mailMessageUtils = mailMessageUtils;
		this.mimeMessageUtils = mimeMessageUtils;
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

		try
		{
			foreach (var index in indexes)
			{
				cancellationToken.ThrowIfCancellationRequested();

				var uniqueId = indexToUniqueIdMap[index];
				var localMessage = localMessages.FirstOrDefault(m => m.RemoteId == uniqueId);
				var remoteMessage = remoteMessages.FirstOrDefault(r => r.UniqueId.Id.ToString() == uniqueId);

				// Messages missing locally or on the server, and those already stored, are skipped.
				if (localMessage == null || remoteMessage == null || (localMessage.MessageParts != null && localMessage.MessageParts.Any()))
				{
					continue;
				}

				var mimeMessage = FetchMessageRetryAction(() => remoteFolder.GetMessage(remoteMessage.UniqueId, shutdownToken));
				if (mimeMessage == null)
				{
					continue;
				}

				mailMessageUtils.SaveMessageParts(mimeMessageUtils.CreateMessagePartMetadatas(mimeMessage).ToList(), localMessage);
				downloadedMessageSummaries.Add(localMessage);
			}
		}
		finally
		{
			if (downloadedMessageSummaries.Count > 0)
			{
				messageDownloadCompletedCallback?.Invoke(downloadedMessageSummaries);
			}
		}
	}
}
