/*
 * Notification models carrying a read-only list of event payloads; the manipulate variant also
 * drops duplicate events and records how recurrences are treated.
 */
namespace OfficeSuite.Organizer.Wpf.Models.Notifications
{
	using System.Collections.Generic;
	using System.Linq;
	using OfficeSuite.Organizer.Common.Data;

	public class EventNotification<T> where T : EventData
	{
		public IReadOnlyList<T> Events { get; set; }
	}

	public abstract class ManipulateEventNotification : EventNotification<ManipulateEventData>
	{
		public IEnumerable<ManipulateEventData> UniqueEvents
		{
			get
			{
				// Example: two events with the same account and Identifier yield only the first;
				// the same Identifier under two accounts yields both.
				IEnumerable<IGrouping<Account, ManipulateEventData>> groupedByAccount =
					Events.GroupBy(e => e.Account);

				foreach (IGrouping<Account, ManipulateEventData> accountEvents in groupedByAccount)
				foreach (ManipulateEventData e in accountEvents.GroupBy(e
				             => e.
				             Identifier).Select(g
				             => g.First()))
					yield return e;
			}
		}

		public RecurrencePreference RecurrencePreference { get; set; } = RecurrencePreference.Occurrence;
	}
}
