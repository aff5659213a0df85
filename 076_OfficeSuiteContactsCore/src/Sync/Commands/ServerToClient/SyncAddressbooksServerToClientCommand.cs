/*
 * An empty marker command; its type alone asks for the server-to-client address book sync.
 */
using OfficeSuite.Organizer.Core.Sync.Commands;

namespace OfficeSuite.Contacts.Core.Sync.Commands.ServerToClient
{
	internal class SyncAddressbooksServerToClientCommand : ICommand
	{}
}
