/*
 * Converts an Exchange Web Services Appointment into a storage CalendarEvent, copying identity,
 * times, status, reminders, organizer, categories, attendees, text, transparency, priority and
 * online-meeting fields. Create drives the whole conversion and calls private helpers that map EWS
 * enums to calendar enums, read extended properties by name, turn EWS email addresses into
 * absolute URIs, and scan the description for a Teams join link. A bad address raises
 * UriFormatException, which is caught separately for the organizer and for each attendee and
 * reported through telemetry, so one bad address does not abort the event. GetAttendees asks the
 * account email service for the current address so the account's own response can be applied to
 * its attendee entry.
 */
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Calendar.Core.DataServices;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Exchange.Extensions;
using OfficeSuite.Storage.Collections;
using QuareFen.Telemetry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Attendee = Microsoft.Exchange.WebServices.Data.Attendee;
using CalendarEvent = OfficeSuite.Calendar.Storage.Entities.CalendarEvent;
using EventTransparency = OfficeSuite.Organizer.Common.EventTransparency;
using CalendarAttendee = OfficeSuite.Calendar.Storage.Entities.CalendarAttendee;
using iCalendarProperties = OfficeSuite.Calendar.Core.iCalendar.iCalendarProperties;

namespace OfficeSuite.Organizer.Exchange.EntityFactories
{
	/// <summary>
	/// Stateless apart from its two injected services, so one instance can convert any number of
	/// appointments.
	/// </summary>
	class ExchangeCalendarEventFactory : IExchangeCalendarEventFactory
	{
		readonly IAccountEmailAddressService accountEmailAddressService;
		readonly ITelemetry telemetry;


		public ExchangeCalendarEventFactory(
			IAccountEmailAddressService accountEmailAddressService,
			ITelemetry telemetry)
		{
			this.accountEmailAddressService = accountEmailAddressService;
			this.telemetry = telemetry;
		}

		/// <summary>
		/// rootAppointment is used only to supply the all-day flag when the recurrence id is
		/// computed at the end.
		/// </summary>
		public CalendarEvent Create(
			Account account,
			ulong folderId,
			Appointment appointment,
			Appointment? rootAppointment
		)
		{
			CalendarEvent e = new()
			{
				FolderId = folderId,
				RemoteId = appointment.Id.UniqueId,
				RemoteVersionId = appointment.Id.ChangeKey,
			};

			// All-day events are stored as local wall-clock ticks in the appointment's own start
			// and end zones, with no zone id, so the stored date is not tied to a zone.
			if (appointment.IsAllDayEvent)
			{
				var start = TimeZoneInfo.ConvertTimeFromUtc(appointment.Start, appointment.StartTimeZone);
				var end = TimeZoneInfo.ConvertTimeFromUtc(appointment.End, appointment.EndTimeZone);

				e.StartDate = start.Ticks;
				e.EndDate = end.Ticks;
				e.StartDateTimeZoneId = null;
				e.EndDateTimeZoneId = null;
			}
			else
			{
				// Timed events keep the Start and End ticks as returned, together with their zone
				// ids.
				e.StartDate = appointment.Start.Ticks;
				e.EndDate = appointment.End.Ticks;
				e.StartDateTimeZoneId = appointment.StartTimeZone.Id;
				e.EndDateTimeZoneId = appointment.EndTimeZone.Id;

				// normalize TimeZone id
				// if start have NoId_ but end dont
				if (e.StartDateTimeZoneId?.StartsWith("NoId_") == true)
				{
					// When exactly one of the two ids starts with "NoId_", it is replaced by the
					// other id. If both or neither start with "NoId_", nothing changes. A null id
					// makes the "== false" test fail, so a null is never copied over the other
					// side.
					if (e.EndDateTimeZoneId?.StartsWith("NoId_") == false)
					{
						e.StartDateTimeZoneId = e.EndDateTimeZoneId;
					}
				}
				else if (e.EndDateTimeZoneId?.StartsWith("NoId_") == true)
				{
					if (e.StartDateTimeZoneId?.StartsWith("NoId_") == false)
					{
						e.EndDateTimeZoneId = e.StartDateTimeZoneId;
					}
				}
			}

			// attendee
			foreach (Attendee attendee in appointment.OptionalAttendees)
			{
				TryCreateAttendee(attendee, CalendarAttendeeRole.OptionalAttendee, CalendarAttendeeType.Individual);
			}

			if (appointment.TryGetProperty(ItemSchema.DateTimeCreated, out DateTime dateTimeCreated))
			{
				e.CreationDate = dateTimeCreated.Ticks;
			}

			if (appointment.TryGetProperty(AppointmentSchema.AppointmentState, out int appointmentState))
			{
				// Bit value 4 of AppointmentState marks cancellation: a state of 7 gives
				// Cancelled, a state of 3 gives None.
				e.EventStatus = (appointmentState & 4 /* canceled */) == 0
					? ParticipationStatus.None
					: ParticipationStatus.Cancelled;
			}

			if (appointment.TryGetProperty(ItemSchema.IsReminderSet, out bool isReminderSet))
			{
				if (isReminderSet)
				{
					// The trigger is a negative offset in seconds before start: 15 reminder
					// minutes become -900.
					e.Reminders.Add(new CalendarReminder
					{
						Action = "DISPLAY",
						TriggerDuration = (int)TimeSpan.FromMinutes(-appointment.ReminderMinutesBeforeStart).TotalSeconds,
					});
				}
			}

			if (appointment.TryGetProperty(AppointmentSchema.AppointmentSequenceNumber, out int appointmentSequenceNumber))
			{
				e.ComponentSequence = appointmentSequenceNumber;
			}

			if (appointment.Organizer != null)
			{
				try
				{
					// If the address cannot be turned into a URI, the exception is only reported
					// and OrganizerAddress stays unset, but the display name below is still
					// copied.
					e.OrganizerAddress = EmailAddressToUri(appointment.Organizer)?.ToString();

				}
				catch (UriFormatException ex)
				{
					telemetry.SendException("Failed to parse organizer address: " + appointment.Organizer.Address + " ", ex);
				}
				e.OrganizerDisplayName = appointment.Organizer.Name;
			}

			if (appointment.Categories != null)
			{
				SingleColumnStringCollection categories = (SingleColumnStringCollection)appointment.Categories.ToList();
				e.Categories = categories?.SerializedValue;
			}

			var attendees = GetAttendees(appointment);
			e.Attendees.AddRange(attendees);

			e.Location = appointment.Location;

			e.Summary = appointment.Subject;
			e.Description = (string?)appointment.Body;

			e.ScheduleType = SensitivityToScheduleClass(appointment.Sensitivity);

			// Transparency
			e.Transparency = BusyStatusToScheduleTransparency(appointment.LegacyFreeBusyStatus);

			// Extended Properties
			// https://learn.microsoft.com/en-us/openspecs/exchange_server_protocols/ms-oxcical/cd9f16cf-2ca0-4f4e-bd28-cd15385ef14f

			// browseBusyStatus
			if (GetExtendedProperty(appointment, "X-MICROSOFT-CDO-BUSYSTATUS") is object cdoBusyStatus)
			{
				// The current transparency is passed as the default for when the extended value is
				// not recognised.
				e.Transparency = iCalendarProperties.GetTransparencyStatusExtended(cdoBusyStatus.ToString(), e.Transparency);
			}

			// intendedStatus
			if (GetExtendedProperty(appointment, "X-MICROSOFT-CDO-INTENDEDSTATUS") is object cdoIntendedStatus)
			{
				// Falls back to the already resolved Transparency, so it reflects any CDO
				// busy-status override made above.
				e.IntendedTransparency = iCalendarProperties.GetTransparencyStatusExtended(cdoIntendedStatus.ToString(), e.Transparency);
			}

			e.ComponentIdentifier = appointment.ICalUid;

			e.ComponentLastModified = appointment.LastModifiedTime.Ticks;

			// Uses the iCalendar priority scale: 1 is highest, 5 is normal, 9 is lowest and 0 is
			// undefined.
			e.Priority = appointment.Importance switch
			{
				Importance.High => 1,
				Importance.Normal => 5,
				Importance.Low => 9,
				_ => 0,
			};

			// Only when Importance matched none of the three values is the CDO importance
			// consulted: 0 maps to 9, 2 maps to 1, and any other number leaves 0.
			if (e.Priority == 0)
			{
				// None 
				if (GetExtendedProperty(appointment, "X-MICROSOFT-CDO-IMPORTANCE") is object cdoImportance)
				{
					if (int.TryParse(cdoImportance?.ToString(), out int importance))
					{
						if (importance == 0) // Low
						{
							e.Priority = 9;
						}
						else if (importance == 2) // High
						{
							e.Priority = 1;
						}
					}
				}
			}

			// skype
			object? onlineMeeting = e.OnlineMeetingJoinUrl ??
				GetExtendedProperty(appointment, "X-MICROSOFT-SKYPETEAMSMEETINGURL") ??
				/* ios 11 */ GetExtendedProperty(appointment, "X-MAILCLIENT-ONLINE-MEETING") ??
				/* macos bigsur 11 */ GetExtendedProperty(appointment, "X-ONLINE-MEETING");

			// Each lookup takes the first property name present on the appointment; the
			// alternative names are tried only when the earlier ones are absent.
			object? currentSkypeMeetingProperties = GetExtendedProperty(appointment, "X-MICROSOFT-SKYPETEAMSPROPERTIES") ??
				/* ios 11 */ GetExtendedProperty(appointment, "X-ONLINE-MEETING-PROPERTIES");

			object? mda1MeetingUpdateUrl = GetExtendedProperty(appointment, "X-MICROSOFT-SCHEDULINGSERVICEUPDATEURL") ??
				/* ios 11 */ GetExtendedProperty(appointment, "X-ONLINE-MEETING-UPDATE");

			object? currentSkypeTeamsConferenceLink = GetExtendedProperty(appointment, "X-MICROSOFT-ONLINEMEETINGCONFLINK") ??
				/* ios 11 */ GetExtendedProperty(appointment, "X-ONLINE-MEETING-CONFLINK");

			e.OnlineMeetingJoinUrl = onlineMeeting?.ToString();
			e.OnlineMeetingProperties = currentSkypeMeetingProperties?.ToString();
			e.OnlineMeetingUpdateUrl = mda1MeetingUpdateUrl?.ToString();
			e.OnlineMeetingConfLink = currentSkypeTeamsConferenceLink?.ToString();

			// filled from description
			if (string.IsNullOrEmpty(e.OnlineMeetingJoinUrl))
			{
				// The description is scanned only when no join URL came from the extended
				// properties.
				if (TryParseTeamsMeetingLink(e.Description, out string? onlineMeetingJoinUrl))
				{
					e.OnlineMeetingJoinUrl = onlineMeetingJoinUrl;
				}
			}

			// Uses the root appointment's all-day flag, or false when there is no root.
			e.RecurrenceId = appointment.GetICalRecurrenceIdUtcTicks(rootAppointment?.IsAllDayEvent ?? false);
            return e;
		}


		/// <summary>
		/// Finds the first Teams meetup-join prefix and cuts at the next whitespace or the end of
		/// the text. It then cuts at the first "&amp;gt;", else at the first quote followed by
		/// "&gt;", else at "&gt;", else at the last quote. For example, a description containing
		/// the link followed by a quote, "&gt;" and "Join" is cut just before the quote. The method
		/// returns true only if the result is an absolute URI, but url can be set even when it
		/// returns false.
		/// </summary>
		bool TryParseTeamsMeetingLink(string? meetingDescription, out string? url)
		{
			url = null;

			bool parseSuccess = false;

			if (meetingDescription != null)
			{
				int i = meetingDescription.IndexOf("https://teams.microsoft.com/l/meetup-join/");
				if (i != -1)
				{
					string remainText = meetingDescription.Substring(i);
					// Because "$" matches at the end of the text, this match succeeds even when
					// the link is the last thing in the description.
					var match = Regex.Match(remainText, @"(\s|$)");
					if (match.Success)
					{
						remainText = remainText.Substring(0, match.Index);

						int j = remainText.IndexOf("&gt;");
						if (j == -1)
						{
							j = remainText.IndexOf("\">");
						}
						if (j == -1)
						{
							j = remainText.IndexOf(">");
						}
						if (j == -1)
						{
							j = remainText.LastIndexOf("\"");
						}
						if (j == -1)
						{
							j = match.Index;
						}

						if (j != -1)
						{
							url = remainText.Substring(0, j);
							parseSuccess = Uri.TryCreate(url, UriKind.Absolute, out _);
						}

					}
				}
			}

			return parseSuccess;
		}

		object? GetExtendedProperty(Appointment appointment, string propertyName)
		{
			// Compares names with case-sensitive equality and returns the value of the first
			// match, or null when no property has that name.
			return appointment.ExtendedProperties
				.Where(x => x.PropertyDefinition.Name == propertyName)
				.Select(x => x.Value)
				.FirstOrDefault();
		}

		/// <summary>
		/// Collects optional attendees, then required attendees, then resources, skipping any entry
		/// whose address failed to convert.
		/// </summary>
		IReadOnlyList<CalendarAttendee> GetAttendees(Appointment appointment)
		{
			// MyResponseType
			ParticipationStatus? twiceAttendeeStatus = null;
			if (appointment.TryGetProperty(AppointmentSchema.MyResponseType, out MeetingResponseType myResponseType))
			{
				// MyResponseType is the signed-in account's own reply; it replaces the
				// per-attendee status on whichever entry matches the account address.
				twiceAttendeeStatus = MeetingResponseTypeToAttendeePartStatus(myResponseType);
			}

			string accountEmailAddress = accountEmailAddressService.GetCurrentAccountEmailAddress();
			List<CalendarAttendee> attendees = new();


			foreach (var attendee in appointment.OptionalAttendees)
			{
				var attendeeEntity = TryCreateAttendee(attendee, CalendarAttendeeRole.OptionalAttendee, CalendarAttendeeType.Individual);
				if (attendeeEntity != null)
				{
					if (twiceAttendeeStatus != null && attendeeEntity.EmailEquals(accountEmailAddress))
					{
						attendeeEntity.ParticipationStatusEnum = twiceAttendeeStatus.Value;
					}
					attendees.Add(attendeeEntity);
				}
			}

			foreach (var attendee in appointment.RequiredAttendees)
			{
				var attendeeEntity = TryCreateAttendee(attendee, CalendarAttendeeRole.RequiredAttendee, CalendarAttendeeType.Individual);
				if (attendeeEntity != null)
				{
					if (twiceAttendeeStatus != null && attendeeEntity.EmailEquals(accountEmailAddress))
					{
						attendeeEntity.ParticipationStatusEnum = twiceAttendeeStatus.Value;
					}
					attendees.Add(attendeeEntity);
				}
			}

			foreach (var attendee in appointment.Resources)
			{
				// Resources are stored with the OrganizingAttendee role and the Resource type.
				var attendeeEntity = TryCreateAttendee(attendee, CalendarAttendeeRole.OrganizingAttendee, CalendarAttendeeType.Resource);
				if (attendeeEntity != null)
				{
					if (twiceAttendeeStatus != null && attendeeEntity.EmailEquals(accountEmailAddress))
					{
						attendeeEntity.ParticipationStatusEnum = twiceAttendeeStatus.Value;
					}
					attendees.Add(attendeeEntity);
				}
			}

			return attendees;
		}

		EventTransparency BusyStatusToScheduleTransparency(LegacyFreeBusyStatus status)
		{
			// Any other status, for example NoData, maps to None.
			return
				status == LegacyFreeBusyStatus.Busy ? EventTransparency.Opaque :
				status == LegacyFreeBusyStatus.Free ? EventTransparency.Transparent :
				status == LegacyFreeBusyStatus.OOF ? EventTransparency.OutOfOffice :
				status == LegacyFreeBusyStatus.Tentative ? EventTransparency.Tentative :
				status == LegacyFreeBusyStatus.WorkingElsewhere ? EventTransparency.WorkingElsewhere :
				EventTransparency.None;
		}

		/// <summary>
		/// Each attendee gets Rsvp set to true and no delegation. A missing ResponseType is treated
		/// as Unknown, which maps to None. Returns null when the address is null or fails to form a
		/// URI.
		/// </summary>
		private CalendarAttendee? TryCreateAttendee(Attendee attendee, CalendarAttendeeRole role, CalendarAttendeeType type)
		{
			try
			{
				return new CalendarAttendee
				{
					DisplayName = attendee.Name ?? string.Empty,
					Address = EmailAddressToUri(attendee)?.ToString(),
					TypeEnum = type,
					RoleEnum = role,
					ParticipationStatusEnum = MeetingResponseTypeToAttendeePartStatus(attendee.ResponseType ?? MeetingResponseType.Unknown),

					Rsvp = true,
					DelegatedFrom = null,
					DelegatedTo = null,
					SentBy = null,
				};
			}
			catch (UriFormatException ex)
			{
				telemetry.SendException("Failed to parse attendee address: " + attendee.Address + " ", ex);
				return null;
			}
		}

		private ParticipationStatus MeetingResponseTypeToAttendeePartStatus(MeetingResponseType responseType)
		{
			return responseType switch
			{
				MeetingResponseType.Tentative => ParticipationStatus.Tentative,
				MeetingResponseType.Accept => ParticipationStatus.Accepted,
				MeetingResponseType.Decline => ParticipationStatus.Declined,
				MeetingResponseType.NoResponseReceived => ParticipationStatus.NeedsAction,
				_ => ParticipationStatus.None,
			};
		}

		private Uri? EmailAddressToUri(EmailAddress emailAddress)
		{
			Uri? uri = null;

			if (emailAddress.Address == null)
				throw new UriFormatException("Email address is null.");

			if (!Uri.TryCreate(emailAddress.Address, UriKind.Absolute, out uri))
			{
				int i = emailAddress.Address.LastIndexOf(":");
				if (emailAddress.Address.Length > (i + 1))
				{
					// not parsed from O365 based Exchange Test companies
					var address = emailAddress.Address.Substring(i + 1, emailAddress.Address.Length - i - 1)
						.Trim()?.Trim("\'\"<> ".ToArray());
					if (!string.IsNullOrEmpty(address))
						uri = new Uri("mailto:" + address);
				}
			}

			return uri;
		}


		/// <summary>
		/// Personal and Private both map to Private.
		/// </summary>
		protected static EventScheduleType SensitivityToScheduleClass(Sensitivity sensitivity)
		{
			return sensitivity switch
			{
				Sensitivity.Private => EventScheduleType.Private,
				Sensitivity.Confidential => EventScheduleType.Confidential,
				Sensitivity.Personal => EventScheduleType.Private,
				Sensitivity.Normal => EventScheduleType.Public,
				_ => EventScheduleType.None,
			};
		}
	}
}
