/*
 * Extends the commands service with awaitable message-part download, dirty-folder client-to-server
 * sync, and message download to a file; only the last accepts cancellation.
 */
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Core.ServiceInterfaces
{
	public interface IMailCommandsService : ICommandsService
	{
		Task ExecuteDownloadMessagePartContentAsync(int messagePartId);
		Task SyncDirtyFoldersClientToServerAsync();
		Task ExecuteDownloadMessageAsync(int messageId, string fileName, CancellationToken cancellationToken = default);
	}
}
