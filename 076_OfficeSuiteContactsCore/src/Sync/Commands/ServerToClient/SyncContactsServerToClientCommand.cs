/*
 * An immutable command that carries the id of the folder whose contacts are synced from server to
 * client.
 */
using OfficeSuite.Organizer.Core.Sync.Commands;

namespace OfficeSuite.Contacts.Core.Sync.Commands.ServerToClient
{
	internal class SyncContactsServerToClientCommand : ICommand
	{
		public SyncContactsServerToClientCommand(ulong folderId)
		{
			this.FolderId = folderId;
		}

		public ulong FolderId { get; }
	}
}
