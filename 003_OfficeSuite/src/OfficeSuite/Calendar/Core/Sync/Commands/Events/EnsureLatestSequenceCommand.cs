/*
 * ICommand bundling an EventDataset with an Ical.Net Calendar; unlike the get-only commands, both
 * properties have public setters and can be reassigned after construction.
 */
namespace OfficeSuite.Calendar.Core.Sync.Commands.Events
{
	using Ical.Net;
	using OfficeSuite.Calendar.Storage.Data;
	using OfficeSuite.Organizer.Core.Sync.Commands;

	internal class EnsureLatestSequenceCommand : ICommand
	{
		public EnsureLatestSequenceCommand(EventDataset eventDataset, Calendar calendar)
		{
			this.Dataset = eventDataset;
			this.Calendar = calendar;
		}

		public EventDataset Dataset { get; set; }

		public Calendar Calendar { get; set; }
	}
}
