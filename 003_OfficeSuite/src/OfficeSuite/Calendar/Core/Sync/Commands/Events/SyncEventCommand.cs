/*
 * Immutable ICommand pairing an event's protocol id with a SyncFlag value; neither the id nor the
 * flag is checked on construction.
 */
namespace OfficeSuite.Calendar.Core.Sync.Commands.Events
{
	using OfficeSuite.Organizer.Common.Enums;
	using OfficeSuite.Organizer.Core.Sync.Commands;

	internal class SyncEventCommand : ICommand
	{
		public SyncEventCommand(string eventProtocolId, SyncFlag syncFlag)
		{
			this.EventProtocolId = eventProtocolId;
			this.SyncFlag = syncFlag;
		}

		public string EventProtocolId { get; }
		public SyncFlag SyncFlag { get; }
	}
}
