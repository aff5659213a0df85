/*
 * Builds a lightweight AppointmentLight projection of a calendar event for one account. It copies
 * the event's scheduling fields, counts attendees that are not flagged Deleted, and derives the
 * attendance status from the attendee matching the account.
 */
using OfficeSuite.Calendar.Core.DataServices;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Calendar.Core.Services
{
	public class AppointmentLightFactory
	{
		private readonly ICalendarApplication calendarApplication;

		public AppointmentLightFactory(ICalendarApplication calendarApplication)
		{
			this.calendarApplication = calendarApplication;
		}

		public AppointmentLight Create(Account account, CalendarEvent calendarEvent)
		{
			string accountEmailAddress = calendarApplication.GetMailAddress(account);
			// Picks the first attendee that either has no address or whose email equals the
			// account's address, and uses it as the account's own entry.
			var organizer = calendarEvent.Attendees.Where(a => a.Address == null || a.EmailEquals(accountEmailAddress)).FirstOrDefault();

			return new AppointmentLight()
			{
				Account = account,

				Id = calendarEvent.Id,
				ComponentIdentifier = calendarEvent.ComponentIdentifier,
				FolderId = calendarEvent.FolderId,
				StartDate = calendarEvent.StartDate,
				EndDate = calendarEvent.EndDate,
				IsAllDay = calendarEvent.IsAllDay,
				Location = calendarEvent.Location,
				Summary = calendarEvent.Summary,
				AttendeesCount = calendarEvent.Attendees.Where(a => !a.SyncFlag.HasFlag(SyncFlag.Deleted)).Count(),
				AttendeeStatus = EnumHelper.FromDescription<ParticipationStatus>(organizer?.ParticipationStatus ?? ParticipationStatus.Accepted.ToString()).ToParticipationStatusLight(organizer?.Role),

				Frequency = calendarEvent.Frequency,
				SyncFlag = calendarEvent.SyncFlag
			};
		}
	}
}
