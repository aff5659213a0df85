namespace OfficeSuite.Calendar.Core.Adapters;

using Calendar.Common;
using Calendar.Domain;
using Calendar.Storage.Entities;
using OfficeSuite.Storage.Collections;
using ServiceInterfaces;
using iCalendar;

/// <summary>
/// Builds a stored event record from one parsed iCalendar event; the folder id, remote address and
/// version tag come from the caller, not from the event.
/// </summary>
internal class CalNetToEventAdapter : CalendarEvent
{
	public CalNetToEventAdapter(ICalNetDescriptionFormatter descriptionFormatter, Ical.Net.CalendarComponents.CalendarEvent calendarEvent, string etag, string icsUri, ulong folderId)
	{
		FolderId = folderId;
		RemoteId = icsUri;
		RemoteVersionId = etag;

		CreationDate        = calendarEvent.Created?.AsUtc.Ticks ?? 0;
		// Times with a time zone name are converted to UTC ticks; floating times without one keep
		// their local ticks, so the stored value only means UTC when StartDateTimeZoneId is set. A
		// missing start becomes 0.
		StartDate           = (calendarEvent.DtStart.TimeZoneName != null ? calendarEvent.DtStart?.AsUtc.Ticks : calendarEvent.DtStart?.Ticks) ?? 0;
		StartDateTimeZoneId = calendarEvent.DtStart.TimeZoneName;

		if (calendarEvent.DtEnd == null)
		{
			// With no DTEND the end is derived from DTSTART plus DURATION, e.g. a 10:00 start with
			// a 90 minute duration ends at 11:30. This writes the end back onto the source event,
			// so callers see it changed.
			calendarEvent.DtEnd = calendarEvent.DtStart.Add(calendarEvent.Duration);
		}

		// The end follows the same rule as the start: UTC ticks only when the end carries a time
		// zone name.
		EndDate           = (calendarEvent.DtEnd.TimeZoneName != null ? calendarEvent.DtEnd?.AsUtc.Ticks : calendarEvent.DtEnd?.Ticks) ?? 0;
		EndDateTimeZoneId = calendarEvent.DtEnd.TimeZoneName;

		Summary        = calendarEvent.Summary;
		Description    = descriptionFormatter.GetFormattedDescription(calendarEvent);
		Location       = calendarEvent.Location;
		Categories     = calendarEvent.Categories?.ToList()?.As<SingleColumnStringCollection>()?.SerializedValue;
		ScheduleType   = calendarEvent.Class.ToEnum(EventScheduleType.None);
		Transparency   = calendarEvent.Transparency.ToEnum(Organizer.Common.EventTransparency.Opaque);

		if (calendarEvent.Properties.Any(p => p.Name.Equals(CalDavICalProperties.XMicrosoftCdoBusyStatus, StringComparison.InvariantCultureIgnoreCase)))
		{
			var p = calendarEvent.Properties[CalDavICalProperties.XMicrosoftCdoBusyStatus];
			// The busy status property, when present, overrides TRANSP, and the value from TRANSP
			// is passed in as the fallback.
			Transparency = iCalendarProperties.GetTransparencyStatusExtended(p.Value?.ToString(), Transparency);
		}

		// The intended status starts as the effective transparency, so an event without the
		// intended status property stores both values the same.
		IntendedTransparency = Transparency;
		if (calendarEvent.Properties.Any(p => p.Name.Equals(CalDavICalProperties.XMicrosoftCdoIntendedStatus, StringComparison.InvariantCultureIgnoreCase)))
		{
			var p = calendarEvent.Properties[CalDavICalProperties.XMicrosoftCdoIntendedStatus];
			IntendedTransparency = iCalendarProperties.GetTransparencyStatusExtended(p.Value?.ToString(), IntendedTransparency);
		}

		EventStatus                = calendarEvent.Status.ToEnum(Organizer.Common.Enums.ParticipationStatus.NeedsAction);
		RecurrenceId               = calendarEvent.GetRecurrenceId();
		RecurrenceIdTimeZoneId     = calendarEvent.RecurrenceId?.TimeZoneName;
		ComponentSequence          = calendarEvent.Sequence;
		OrganizerDisplayName       = calendarEvent.Organizer?.CommonName;
		OrganizerAddress           = calendarEvent.Organizer?.Value?.AbsoluteUri;

		// An EMAIL parameter on the organizer replaces the address taken from the organizer value.
		if (calendarEvent.Organizer?.Parameters?.ContainsKey("EMAIL") == true)
		{
			var email = calendarEvent.Organizer.Parameters.Get("EMAIL");
			OrganizerAddress = $"mailto:{email}";
		}

		ComponentIdentifier  = calendarEvent.Uid;
		ComponentLastModified = calendarEvent.LastModified?.AsUtc.Ticks ?? 0;
		Priority           = GetExtendedPriority(calendarEvent);

		// Each online meeting field prefers the vendor property and falls back to the generic ones
		// only while the value is still null or empty; the order of these blocks sets that
		// precedence.
		if (calendarEvent.Properties.Any(p => p.Name.Equals(CalDavICalProperties.XMicrosoftSkypeTeamsMeetingUrl, StringComparison.InvariantCultureIgnoreCase)))
		{
			var p = calendarEvent.Properties[CalDavICalProperties.XMicrosoftSkypeTeamsMeetingUrl];
			OnlineMeetingJoinUrl = p.Value?.ToString();
		}

		if (string.IsNullOrEmpty(OnlineMeetingJoinUrl))
		{
			if (calendarEvent.Properties.Any(p => p.Name.Equals(CalDavICalProperties.XMailClientOnlineMeeting, StringComparison.InvariantCultureIgnoreCase)))
			{
				var p = calendarEvent.Properties[CalDavICalProperties.XMailClientOnlineMeeting];
				OnlineMeetingJoinUrl = p.Value?.ToString();
			}
		}

		if (string.IsNullOrEmpty(OnlineMeetingJoinUrl))
		{
			if (calendarEvent.Properties.Any(p => p.Name.Equals(CalDavICalProperties.XOnlineMeeting, StringComparison.InvariantCultureIgnoreCase)))
			{
				var p = calendarEvent.Properties[CalDavICalProperties.XOnlineMeeting];
				OnlineMeetingJoinUrl = p.Value?.ToString();
			}
		}

		if (calendarEvent.Properties.Any(p => p.Name.Equals(CalDavICalProperties.XMicrosoftSkypeTeamsProperties, StringComparison.InvariantCultureIgnoreCase)))
		{
			var p = calendarEvent.Properties[CalDavICalProperties.XMicrosoftSkypeTeamsProperties];
			OnlineMeetingProperties = p.Value?.ToString();
		}

		if (string.IsNullOrEmpty(OnlineMeetingProperties))
		{
			if (calendarEvent.Properties.Any(p => p.Name.Equals(CalDavICalProperties.XOnlineMeetingProperties, StringComparison.InvariantCultureIgnoreCase)))
			{
				var p = calendarEvent.Properties[CalDavICalProperties.XOnlineMeetingProperties];
				OnlineMeetingProperties = p.Value?.ToString();
			}
		}

		if (calendarEvent.Properties.Any(p => p.Name.Equals(CalDavICalProperties.XMicrosoftSchedulingServiceUpdateUrl, StringComparison.InvariantCultureIgnoreCase)))
		{
			var p = calendarEvent.Properties[CalDavICalProperties.XMicrosoftSchedulingServiceUpdateUrl];
			OnlineMeetingUpdateUrl = p.Value?.ToString();
		}

		if (string.IsNullOrEmpty(OnlineMeetingUpdateUrl))
		{
			if (calendarEvent.Properties.Any(p => p.Name.Equals(CalDavICalProperties.XOnlineMeetingUpdate, StringComparison.InvariantCultureIgnoreCase)))
			{
				var p = calendarEvent.Properties[CalDavICalProperties.XOnlineMeetingUpdate];
				OnlineMeetingUpdateUrl = p.Value?.ToString();
			}
		}

		if (calendarEvent.Properties.Any(p => p.Name.Equals(CalDavICalProperties.XMicrosoftOnlineMeetingConferenceLink, StringComparison.InvariantCultureIgnoreCase)))
		{
			var p = calendarEvent.Properties[CalDavICalProperties.XMicrosoftOnlineMeetingConferenceLink];
			OnlineMeetingConfLink = p.Value?.ToString();
		}

		if (string.IsNullOrEmpty(OnlineMeetingConfLink))
		{
			if (calendarEvent.Properties.Any(p => p.Name.Equals(CalDavICalProperties.XOnlineMeetingConferenceLink, StringComparison.InvariantCultureIgnoreCase)))
			{
				var p = calendarEvent.Properties[CalDavICalProperties.XOnlineMeetingConferenceLink];
				OnlineMeetingConfLink = p.Value?.ToString();
			}
		}

		// Attendees are deduplicated by lower-cased address and only the first of each is kept;
		// attendees without an address are dropped.
		foreach (var attendee in calendarEvent.Attendees
			.GroupBy(attendee => attendee.Value?.ToString().ToLower())
			.Where(g => g.Key != null)
			.Select(g => g.First()))
		{
			var calendarAttendee = new CalendarAttendee
			{
				DisplayName       = attendee.CommonName,
				Address           = attendee.Value?.ToString(),
				Type              = attendee.Type,
				Role              = attendee.Role?.Replace('_', '-'),
				ParticipationStatus = attendee.ParticipationStatus?.Replace('_', '-'),
				DelegatedTo       = attendee.DelegatedTo?.ToList()?.As<SingleColumnStringCollection>()?.SerializedValue,
				DelegatedFrom     = attendee.DelegatedFrom?.ToList()?.As<SingleColumnStringCollection>()?.SerializedValue,
				Rsvp              = attendee.Rsvp,
				SentBy            = attendee.SentBy?.ToString(),
				SchedulingStatus  = attendee.Parameters?.Where(p => string.Compare(p.Name, CalDavICalProperties.XParamScheduleStatus, true) == 0)?.FirstOrDefault()?.Value,
				SchedulerType     = attendee.Parameters?.Where(p => string.Compare(p.Name, CalDavICalProperties.XScheduleAgent, true) == 0)?.FirstOrDefault()?.Value
			};

			// As with the organizer, an EMAIL parameter overrides the attendee's address.
			if (attendee.Parameters.ContainsKey("EMAIL"))
			{
				var email = attendee.Parameters.Get("EMAIL");
				calendarAttendee.Address = $"mailto:{email}";
			}

			Attendees.Add(calendarAttendee);
		}

		foreach (var alarm in calendarEvent.Alarms)
		{
			// An absolute trigger is stored as UTC ticks and a relative one as whole seconds; a
			// reminder has whichever of the two its trigger defines.
			var reminder = new CalendarReminder { Action = alarm.Action, TriggerDate = alarm.Trigger.DateTime?.Value.ToUniversalTime().Ticks, TriggerDuration = (int?)alarm.Trigger.Duration?.TotalSeconds, Repeat = alarm.Repeat, Description = alarm.Description };
			Reminders.Add(reminder);
		}
	}

	/// <summary>
	/// Starts from PRIORITY and lets the importance property override it: low maps to the lowest
	/// priority and high to the medium-high value. Any other or unparsable importance keeps
	/// PRIORITY.
	/// </summary>
	public int GetExtendedPriority(Ical.Net.CalendarComponents.CalendarEvent calendarEvent)
	{
		var priority = calendarEvent.Priority;

		var property = calendarEvent.Properties[CalDavICalProperties.XMicrosoftCdoImportance];
		if (int.TryParse(property?.Value?.ToString(), out var result))
		{
			if (result == (int)CalendarImportance.Low)
			{
				priority = (int)EventPriority.Lowest;
			}
			else if (result == (int)CalendarImportance.High)
			{
				priority = (int)EventPriority.MedioHigh;
			}
		}
		
		return priority;
	}
}
