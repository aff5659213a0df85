namespace OfficeSuite.Protocols.Http.Dav.Data;

/// <summary>
/// An event listed in a calendar collection: its decoded href and the ETag of its current state.
/// </summary>
public class CalendarEventMetadata
{
	public string ETag { get; set; }

	public string Uri { get; set; }
}
