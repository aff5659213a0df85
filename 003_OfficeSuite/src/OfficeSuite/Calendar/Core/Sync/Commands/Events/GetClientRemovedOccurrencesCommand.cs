/*
 * ICommand bundling an EventDataset with an Ical.Net Calendar, both reassignable; its result type
 * is a list of long values.
 */
namespace OfficeSuite.Calendar.Core.Sync.Commands.Events
{
	using System.Collections.Generic;

	using Ical.Net;
	using OfficeSuite.Calendar.Storage.Data;
	using OfficeSuite.Organizer.Core.Sync.Commands;

	/// <summary>
	/// Posting it through PostAsync&lt;TCommand, TResult&gt; binds TResult to List&lt;long&gt;
	/// through this interface.
	/// </summary>
	internal class GetClientRemovedOccurrencesCommand : ICommand<List<long>>
	{
		public GetClientRemovedOccurrencesCommand(EventDataset eventDataset, Calendar calendar)
		{
			this.Dataset = eventDataset;
			this.Calendar = calendar;
		}

		public EventDataset Dataset { get; set; }

		public Calendar Calendar { get; set; }
	}
}
