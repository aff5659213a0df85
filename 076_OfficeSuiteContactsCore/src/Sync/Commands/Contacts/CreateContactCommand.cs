/*
 * An immutable command that names, by protocol id, the contact to create.
 */
using OfficeSuite.Organizer.Core.Sync.Commands;

namespace OfficeSuite.Contacts.Core.Sync.Commands.Contacts
{
	internal class CreateContactCommand : ICommand
	{
		public CreateContactCommand(string contactProtocolId)
		{
			this.ContactProtocolId = contactProtocolId;
		}

		public string ContactProtocolId { get; }
	}
}
