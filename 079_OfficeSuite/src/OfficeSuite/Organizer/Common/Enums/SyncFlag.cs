using System;

namespace OfficeSuite.Organizer.Common.Enums
{
	/// <summary>
	/// Bit flags that combine. Example: New | SendEmail = 1 | 8 = 9.
	/// </summary>
	[Flags]
	public enum SyncFlag
	{
		None = 0,
		New = 1 << 0,
		Updated = 1 << 1,
		Removed = 1 << 2,
		SendEmail = 1 << 3,
		Rescheduled = 1 << 4,
		RemovedOccurrences = 1 << 5,
		UpdatedInbox = 1 << 6,
		SyncSkip = 1 << 7,
		SendToServer = 1 << 8,
		// Marks an exception (an overridden occurrence) of a series, which the recurrence conflicts skip
		Exception = 1 << 9,
		// An attendee whose cancellation mail is due (the calendar's invitation mails leave it out of the invitations)
		SendCancelEmail = 1 << 10,
		// A child of a series that the event editor keeps whatever the series' new pattern is
		Recurrent = 1 << 11,
		// The names that the calendar and contacts stores use for Removed
		Deleted = Removed,
		MarkedForRemoval = Removed,
		// The names that the calendar's dataset services use: a change made (Add, Change, Delete, Reschedule),
		// one loaded from or made to an inbox invitation (Loaded, Edited, Touched), one whose mail is due (ModifiedOnClient)
		Empty = None,
		Add = New,
		Created = New,
		Loaded = New,
		Change = Updated,
		Modified = Updated,
		Edited = Updated,
		Delete = Removed,
		Reschedule = Rescheduled,
		Touched = UpdatedInbox,
		ModifiedOnClient = SendEmail
	}
}
