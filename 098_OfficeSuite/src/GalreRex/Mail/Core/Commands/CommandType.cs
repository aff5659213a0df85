/*
 * Lists command kinds: none, opening and syncing folders, running a dependent queue, and
 * downloading messages or message parts.
 */
namespace OfficeSuite.Mail.Core.Commands
{
	public enum CommandType
	{
		None,
		OpenFolder,
		ExecuteDependentQueue,
		SyncFolderClientToServer,
		SyncFolderServerToClient,
		SyncFolderTreeCommand,
		SyncFolderTreeNonCancellable,

		DownloadMessagePartContent,
		DownloadMessage,
	}
}
