/*
 * An immutable command that names, by protocol id, the contact to update.
 */
using OfficeSuite.Organizer.Core.Sync.Commands;

namespace OfficeSuite.Contacts.Core.Sync.Commands.Contacts
{
	internal class UpdateContactCommand : ICommand
	{
		public UpdateContactCommand(string contactProtocolId)
		{
			this.ContactProtocolId = contactProtocolId;
		}

		public string ContactProtocolId { get; }
	}
}
