/*
 * Base for notification payloads, tying each event to its Account.
 */
namespace OfficeSuite.Organizer.Wpf.Models.Notifications
{
	using OfficeSuite.Organizer.Common.Data;

	public abstract class EventData
	{
		public Account Account { get; set; }
	}
}
