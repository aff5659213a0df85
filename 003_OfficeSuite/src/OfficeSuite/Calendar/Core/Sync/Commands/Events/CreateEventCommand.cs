/*
 * Immutable ICommand naming one event by its protocol id string; a null or empty id is stored as
 * given.
 */
namespace OfficeSuite.Calendar.Core.Sync.Commands.Events
{
	using OfficeSuite.Organizer.Core.Sync.Commands;

	internal class CreateEventCommand : ICommand
	{
		public CreateEventCommand(string eventProtocolId)
		{
			this.EventProtocolId = eventProtocolId;
		}

		public string EventProtocolId { get; }
	}
}
