/*
 * Extends the commands executor with message-part download, client-to-server sync of dirty
 * folders, and message download to a file name. Message download comes in both awaitable and
 * blocking forms, and only the downloads take a cancellation token.
 */
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Interfaces;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Core.Interfaces
{
	public interface IMailCommandsExecutor : ICommandsExecutor
	{
		Task ExecuteDownloadMessagePartContentAsync(int messagePartId, CancellationToken cancellationToken = default);

		Task SyncDirtyFoldersClientToServerAsync();

		Task ExecuteDownloadMessageAsync(int messageId, string fileName, CancellationToken cancellationToken = default);

		void ExecuteDownloadMessage(int messageId, string fileName, CancellationToken cancellationToken = default);
	}
}
