/*
 * Thin mail command service that hands each call to an IMailCommandsExecutor, the same executor it
 * passes to CommandsServiceBase.
 */
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.ServiceInterfaces;

namespace OfficeSuite.Mail.Core.Services
{
	public class MailCommandsService : CommandsServiceBase, IMailCommandsService
	{
		private readonly IMailCommandsExecutor mailCommandsExecutor;

		public MailCommandsService(
			IMailCommandsExecutor mailCommandsExecutor) : base(mailCommandsExecutor)
		{
			this.mailCommandsExecutor = mailCommandsExecutor;
		}

		public async Task SyncClientToServerAsync(int folderId,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			await mailCommandsExecutor.SyncClientToServerAsync(folderId, cancellationToken);
		}

		/// <summary>
		/// Accepts no token, so the executor runs with the default token and this download cannot
		/// be cancelled from here.
		/// </summary>
		public async Task ExecuteDownloadMessagePartContentAsync(int messagePartId)
		{
			await mailCommandsExecutor.ExecuteDownloadMessagePartContentAsync(messagePartId);
		}

		/// <summary>
		/// Returns the executor's task directly rather than awaiting it.
		/// </summary>
		public Task SyncDirtyFoldersClientToServerAsync()
		{
			return mailCommandsExecutor.SyncDirtyFoldersClientToServerAsync();
		}

		public Task ExecuteDownloadMessageAsync(int messageId, string fileName, CancellationToken cancellationToken = default(CancellationToken))
		{
			return mailCommandsExecutor.ExecuteDownloadMessageAsync(messageId, fileName, cancellationToken);
		}
	}
}
