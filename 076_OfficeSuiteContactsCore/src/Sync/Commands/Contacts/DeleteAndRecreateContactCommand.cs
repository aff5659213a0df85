/*
 * An immutable command that names, by protocol id, the contact to delete and then create again.
 */
using OfficeSuite.Organizer.Core.Sync.Commands;

namespace OfficeSuite.Contacts.Core.Sync.Commands.Contacts
{
	internal class DeleteAndRecreateContactCommand : ICommand
	{
		public DeleteAndRecreateContactCommand(string contactProtocolId)
		{
			this.ContactProtocolId = contactProtocolId;
		}

		public string ContactProtocolId { get; }
	}
}
