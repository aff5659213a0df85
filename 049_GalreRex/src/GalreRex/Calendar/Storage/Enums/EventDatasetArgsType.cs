namespace OfficeSuite.Calendar.Storage.Enums
{
	/// <summary>
	/// Possible action types when an event is received from webdav/ical
	/// </summary>
	public enum EventDatasetArgsType
	{
		/// <summary>
		/// Indicates no action
		/// </summary>
		None,

		/// <summary>
		/// Indicates the event with webdav uri as id should be deleted
		/// </summary>
		Deleted,

		/// <summary>
		/// Indicates the event is new
		/// </summary>
		Created,

		/// <summary>
		/// Indicates the event already exists with the webdav uri as id but needs updated
		/// </summary>
		Updated
	}
}
