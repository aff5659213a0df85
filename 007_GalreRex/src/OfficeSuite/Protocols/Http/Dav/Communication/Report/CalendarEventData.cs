namespace OfficeSuite.Protocols.Http.Dav.Communication.Report;

/// <summary>
/// One event of a calendar-multiget: its iCalendar text, ETag and decoded href.
/// </summary>
public class CalendarEventData
{
	public string EventData { get; set; }

	public string ETag { get; set; }

	public string Uri { get; set; }
}
