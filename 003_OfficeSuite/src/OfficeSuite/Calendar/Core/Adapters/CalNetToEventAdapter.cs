/*
 * Turns one parsed Ical.Net event into the app's stored calendar event, in a single constructor
 * pass. Folder, remote id and version come from the caller's ETag and ICS URI, not from the
 * iCalendar data. Times become ticks, list values become serialized single-column strings,
 * attendees are deduplicated and alarms become reminders. Several fields are filled from vendor X-
 * properties first, with generic X- properties used only as fallbacks. Priority is delegated to
 * GetExtendedPriority. The passed event is modified when it lacks an end.
 */
namespace OfficeSuite.Calendar.Core.Adapters;

using Calendar.Common;
using Calendar.Domain;
using Calendar.Storage.Entities;
using OfficeSuite.Storage.Collections;
using ServiceInterfaces;
using iCalendar;
using DataServices;

internal class CalNetToEventAdapter : CalendarEvent
{
	public CalNetToEventAdapter(ICalNetDescriptionFormatter descriptionFormatter, Ical.Net.CalendarComponents.CalendarEvent calendarEvent, string etag, string icsUri, ulong folderId)
	{
		FolderId = folderId;
		RemoteId = icsUri;
		RemoteVersionId = etag;

		CreationDate        = calendarEvent.Created?.AsUtc.Ticks ?? 0;
		// A start with a time zone is stored as UTC ticks; one without a zone keeps its raw
		// value's ticks. The zone name is kept beside it so local time can be rebuilt.
		StartDate           = (calendarEvent.DtStart.TimeZoneName != null ? calendarEvent.DtStart?.AsUtc.Ticks : calendarEvent.DtStart?.Value.Ticks) ?? 0;
		StartDateTimeZoneId = calendarEvent.DtStart.TimeZoneName;

		if (calendarEvent.DtEnd == null)
		{
			// Without DTEND the end is start plus DURATION, e.g. 09:00 plus PT1H gives 10:00. With
			// no duration either, the default zero span makes the end equal the start. This
			// assignment writes back into the caller's event object.
			calendarEvent.DtEnd = calendarEvent.DtStart.Add(calendarEvent.Duration.GetValueOrDefault());
		}

		EndDate           = (calendarEvent.DtEnd.TimeZoneName != null ? calendarEvent.DtEnd?.AsUtc.Ticks : calendarEvent.DtEnd?.Value.Ticks) ?? 0;
		EndDateTimeZoneId = calendarEvent.DtEnd.TimeZoneName;

		Summary        = calendarEvent.Summary;
		Description    = descriptionFormatter.GetFormattedDescription(calendarEvent);
		Location       = calendarEvent.Location;
		// Categories are flattened into one serialized string column. The field is null when the
		// event has no category list.
		Categories     = calendarEvent.Categories != null ? ((SingleColumnStringCollection)calendarEvent.Categories.ToList()).SerializedValue : null;
		// ToEnum falls back to the given default, so an absent class maps to None and an absent
		// TRANSP maps to Opaque.
		ScheduleType   = calendarEvent.Class.ToEnum(EventScheduleType.None);
		Transparency   = calendarEvent.Transparency.ToEnum(Organizer.Common.EventTransparency.Opaque);

		// The free/busy extension overrides the TRANSP-derived value. The current value is passed
		// in as the fallback for unrecognized text.
		if (calendarEvent.Properties.Any(p => p.Name.Equals(iCalendarProperties.X_MICROSOFT_FREEBUSY_STATUS, StringComparison.InvariantCultureIgnoreCase)))
		{
			var p = calendarEvent.Properties[iCalendarProperties.X_MICROSOFT_FREEBUSY_STATUS];
			Transparency = iCalendarProperties.GetTransparencyStatusExtended(p.Value?.ToString(), Transparency);
		}

		// Intended transparency starts from the already-overridden actual transparency, so this
		// must follow the block above.
		IntendedTransparency = Transparency;
		if (calendarEvent.Properties.Any(p => p.Name.Equals(iCalendarProperties.X_MICROSOFT_FREEBUSY_INTENDED_STATUS, StringComparison.InvariantCultureIgnoreCase)))
		{
			var p = calendarEvent.Properties[iCalendarProperties.X_MICROSOFT_FREEBUSY_INTENDED_STATUS];
			IntendedTransparency = iCalendarProperties.GetTransparencyStatusExtended(p.Value?.ToString(), IntendedTransparency);
		}

		EventStatus                = calendarEvent.Status.ToEnum(Organizer.Common.Enums.ParticipationStatus.NeedsAction);
		RecurrenceId               = calendarEvent.GetRecurrenceId();
		RecurrenceIdTimeZoneId     = calendarEvent.RecurrenceId?.TimeZoneName;
		ComponentSequence          = calendarEvent.Sequence;
		OrganizerDisplayName       = calendarEvent.Organizer?.CommonName;
		OrganizerAddress           = calendarEvent.Organizer?.Value?.AbsoluteUri;

		// An EMAIL parameter wins over the organizer URI and is stored in mailto: form.
		if (calendarEvent.Organizer?.Parameters?.ContainsKey("EMAIL") == true)
		{
			var email = calendarEvent.Organizer.Parameters.Get("EMAIL");
			OrganizerAddress = $"mailto:{email}";
		}

		ComponentIdentifier  = calendarEvent.Uid;
		ComponentLastModified = calendarEvent.LastModified?.AsUtc.Ticks ?? 0;
		Priority           = GetExtendedPriority(calendarEvent);

		// The join URL is found through a chain of three properties: the vendor property, then the
		// mail-client one, then the generic one. Each later lookup runs only while the URL is
		// still null or empty. The properties, update-URL and conf-link blocks below follow the
		// same pattern with two steps each.
		if (calendarEvent.Properties.Any(p => p.Name.Equals(iCalendarProperties.X_MICROSOFT_SKYPETEAMSMEETINGURL, StringComparison.InvariantCultureIgnoreCase)))
		{
			var p = calendarEvent.Properties[iCalendarProperties.X_MICROSOFT_SKYPETEAMSMEETINGURL];
			OnlineMeetingJoinUrl = p.Value?.ToString();
		}

		if (string.IsNullOrEmpty(OnlineMeetingJoinUrl))
		{
			if (calendarEvent.Properties.Any(p => p.Name.Equals(iCalendarProperties.X_MAILCLIENT_ONLINE_MEETING, StringComparison.InvariantCultureIgnoreCase)))
			{
				var p = calendarEvent.Properties[iCalendarProperties.X_MAILCLIENT_ONLINE_MEETING];
				OnlineMeetingJoinUrl = p.Value?.ToString();
			}
		}

		if (string.IsNullOrEmpty(OnlineMeetingJoinUrl))
		{
			if (calendarEvent.Properties.Any(p => p.Name.Equals(iCalendarProperties.X_ONLINE_MEETING, StringComparison.InvariantCultureIgnoreCase)))
			{
				var p = calendarEvent.Properties[iCalendarProperties.X_ONLINE_MEETING];
				OnlineMeetingJoinUrl = p.Value?.ToString();
			}
		}

		if (calendarEvent.Properties.Any(p => p.Name.Equals(iCalendarProperties.X_MICROSOFT_SKYPETEAMSPROPERTIES, StringComparison.InvariantCultureIgnoreCase)))
		{
			var p = calendarEvent.Properties[iCalendarProperties.X_MICROSOFT_SKYPETEAMSPROPERTIES];
			OnlineMeetingProperties = p.Value?.ToString();
		}

		if (string.IsNullOrEmpty(OnlineMeetingProperties))
		{
			if (calendarEvent.Properties.Any(p => p.Name.Equals(iCalendarProperties.X_ONLINE_MEETING_PROPERTIES, StringComparison.InvariantCultureIgnoreCase)))
			{
				var p = calendarEvent.Properties[iCalendarProperties.X_ONLINE_MEETING_PROPERTIES];
				OnlineMeetingProperties = p.Value?.ToString();
			}
		}

		if (calendarEvent.Properties.Any(p => p.Name.Equals(iCalendarProperties.X_MICROSOFT_SCHEDULINGSERVICEUPDATEURL, StringComparison.InvariantCultureIgnoreCase)))
		{
			var p = calendarEvent.Properties[iCalendarProperties.X_MICROSOFT_SCHEDULINGSERVICEUPDATEURL];
			OnlineMeetingUpdateUrl = p.Value?.ToString();
		}

		if (string.IsNullOrEmpty(OnlineMeetingUpdateUrl))
		{
			if (calendarEvent.Properties.Any(p => p.Name.Equals(iCalendarProperties.X_ONLINE_MEETING_UPDATE, StringComparison.InvariantCultureIgnoreCase)))
			{
				var p = calendarEvent.Properties[iCalendarProperties.X_ONLINE_MEETING_UPDATE];
				OnlineMeetingUpdateUrl = p.Value?.ToString();
			}
		}

		if (calendarEvent.Properties.Any(p => p.Name.Equals(iCalendarProperties.X_MICROSOFT_ONLINEMEETINGCONFLINK, StringComparison.InvariantCultureIgnoreCase)))
		{
			var p = calendarEvent.Properties[iCalendarProperties.X_MICROSOFT_ONLINEMEETINGCONFLINK];
			OnlineMeetingConfLink = p.Value?.ToString();
		}

		if (string.IsNullOrEmpty(OnlineMeetingConfLink))
		{
			if (calendarEvent.Properties.Any(p => p.Name.Equals(iCalendarProperties.X_ONLINE_MEETING_CONFLINK, StringComparison.InvariantCultureIgnoreCase)))
			{
				var p = calendarEvent.Properties[iCalendarProperties.X_ONLINE_MEETING_CONFLINK];
				OnlineMeetingConfLink = p.Value?.ToString();
			}
		}

		// Attendees are grouped by lowercased address and the first of each group is kept. For
		// example, mailto:A@x and mailto:a@x yield one attendee. Attendees with no address give a
		// null key and are dropped.
		foreach (var attendee in calendarEvent.Attendees
			.GroupBy(attendee => attendee.Value?.ToString().ToLower())
			.Where(g => g.Key != null)
			.Select(g => g.First()))
		{
			// Underscores in role and participation status become hyphens, e.g. REQ_PARTICIPANT
			// becomes REQ-PARTICIPANT. The SCHEDULE-STATUS and SCHEDULE-AGENT parameters are
			// matched case-insensitively, taking the first match.
			var calendarAttendee = new CalendarAttendee
			{
				DisplayName       = attendee.CommonName,
				Address           = attendee.Value?.ToString(),
				Type              = attendee.Type,
				Role              = attendee.Role?.Replace('_', '-'),
				ParticipationStatus = attendee.ParticipationStatus?.Replace('_', '-'),
				DelegatedTo       = attendee.DelegatedTo != null ? ((SingleColumnStringCollection)attendee.DelegatedTo.ToList()).SerializedValue : null,
				DelegatedFrom     = attendee.DelegatedFrom != null ? ((SingleColumnStringCollection)attendee.DelegatedFrom.ToList()).SerializedValue : null,
				Rsvp              = attendee.Rsvp,
				SentBy            = attendee.SentBy?.ToString(),
				SchedulingStatus  = attendee.Parameters?.Where(p => string.Compare(p.Name, "SCHEDULE-STATUS", true) == 0)?.FirstOrDefault()?.Value,
				SchedulerType     = attendee.Parameters?.Where(p => string.Compare(p.Name, "SCHEDULE-AGENT", true) == 0)?.FirstOrDefault()?.Value
			};

			// As with the organizer, an EMAIL parameter replaces the attendee's address with a
			// mailto: form.
			if (attendee.Parameters.ContainsKey("EMAIL"))
			{
				var email = attendee.Parameters.Get("EMAIL");
				calendarAttendee.Address = $"mailto:{email}";
			}

			Attendees.Add(calendarAttendee);
		}

		foreach (var alarm in calendarEvent.Alarms)
		{
			// An absolute trigger is stored as UTC ticks, and a relative trigger as seconds
			// truncated to int, e.g. -PT15M becomes -900.
			var reminder = new CalendarReminder { Action = alarm.Action, TriggerDate = alarm.Trigger.DateTime?.Value.ToUniversalTime().Ticks, TriggerDuration = (int?)alarm.Trigger.Duration?.ToTimeSpanUnspecified().TotalSeconds, Repeat = alarm.Repeat, Description = alarm.Description };
			Reminders.Add(reminder);
		}
	}

	/// <summary>
	/// Starts from the standard PRIORITY and lets the importance extension override it when that
	/// extension parses as an integer. Low importance maps to Lowest and High maps to MedioHigh.
	/// Any other number, a missing property or unparseable text keeps PRIORITY unchanged.
	/// </summary>
	public int GetExtendedPriority(Ical.Net.CalendarComponents.CalendarEvent calendarEvent)
	{
		var priority = calendarEvent.Priority;

		var property = calendarEvent.Properties[iCalendarProperties.X_MICROSOFT_CDO_IMPORTANCE_KEY];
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
