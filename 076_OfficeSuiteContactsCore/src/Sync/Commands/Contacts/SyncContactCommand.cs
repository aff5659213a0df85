/*
 * An immutable command that pairs a contact's protocol id with a SyncFlag; both are set at
 * construction and cannot be changed afterwards.
 */
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Contacts.Core.Sync.Commands.Contacts
{
	internal class SyncContactCommand : ICommand
	{
		public SyncContactCommand(string contactProtocolId, SyncFlag syncFlag)
		{
			this.ContactProtocolId = contactProtocolId;
			this.SyncFlag = syncFlag;
		}

		public string ContactProtocolId { get; }

		public SyncFlag SyncFlag { get; }
	}
}
