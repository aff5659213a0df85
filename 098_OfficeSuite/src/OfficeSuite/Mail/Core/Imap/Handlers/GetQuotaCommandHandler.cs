/*
 * Reads the account's storage quota from the IMAP server and returns it as a Quota holding the
 * current size and the limit. The quota is asked for on the folder fetched by the inbox's name.
 * Callers always receive a Quota, with null values when the server lacks the QUOTA capability or
 * returns no quota.
 */
using System.Threading;
using System.Threading.Tasks;
using MailKit;
using MailKit.Net.Imap;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;

namespace OfficeSuite.Mail.Core.Imap.Handlers;

internal class GetQuotaCommandHandler : ICommandHandler<GetQuotaCommand, ImapCommandExecutionContext, Quota>
{
	private readonly ILogger logger;

	public GetQuotaCommandHandler(ILogger logger)
	{
		this.logger = logger;
	}

	public Task<Quota> Execute(GetQuotaCommand command,
		ImapCommandExecutionContext context,
		CancellationToken gracefulCancellationToken,
		CancellationToken shutdownCancellationToken)
	{
		var client = context.ImapClient;
		// Nullable so that an unknown size or limit stays distinct from a real zero.
		uint? currentSize = null, sizeLimit = null;

		if (client.Capabilities.HasFlag(ImapCapabilities.Quota))
		{
			var inbox = client.Inbox;
			var folderQuota = client.GetFolder(inbox.Name).GetQuota(shutdownCancellationToken);

			if (folderQuota is not null)
			{
				// Either value can still be null if the server reports only one of them.
				currentSize = folderQuota.CurrentStorageSize;
				sizeLimit = folderQuota.StorageLimit;
			}
		}
		else
		{
			logger.LogInfo("GetQuotaCommandHandler: QUOTA command is not supported.");
		}

		// The work above runs synchronously, so the result is wrapped in an already completed
		// task.
		return Task.FromResult(new Quota(currentSize, sizeLimit));
	}
}
