/*
 * An immutable command that names, by protocol id, the contact to delete.
 */
using OfficeSuite.Organizer.Core.Sync.Commands;

namespace OfficeSuite.Contacts.Core.Sync.Commands.Contacts
{
	internal class DeleteContactCommand : ICommand
	{
		public DeleteContactCommand(string contactProtocolId)
		{
			this.ContactProtocolId = contactProtocolId;
		}

		public string ContactProtocolId { get; }
	}
}
