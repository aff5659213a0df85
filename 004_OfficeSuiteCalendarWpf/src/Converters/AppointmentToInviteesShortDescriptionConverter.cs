/*
 * Builds a one-line invitee summary for a calendar appointment: the organizer or the first named
 * attendee, then a localized count of the rest. Convert walks from the bound appointment to its
 * account, then to the event dataset of its folder, then to the event with the matching recurrence
 * id. GetFirstAttendeeText then picks the leading name. Any missing link in that chain leaves the
 * result as an empty string rather than null.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Data;
using CommonServiceLocator;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Organizer.Wpf.Converters;
using OfficeSuite.Calendar.Wpf.ViewModels;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Core;

namespace OfficeSuite.Calendar.Wpf.Converters
{
    public class AppointmentToInviteesShortDescriptionConverter : IMultiValueConverter
    {
        /// <summary>
        /// Shared by all instances; it supplies the organizer and attendees labels and the "plus
        /// more" format string.
        /// </summary>
        private static LocalizationConverter localizationConverter = new LocalizationConverter();

        private readonly ICalendarApplication application;

        /// <summary>
        /// Lets the application be passed in directly; the parameterless constructor resolves it
        /// from the service locator instead.
        /// </summary>
        internal AppointmentToInviteesShortDescriptionConverter(ICalendarApplication application)
        {
            this.application = application;
        }

        public AppointmentToInviteesShortDescriptionConverter() : this(
            ServiceLocator.Current.GetInstance<ICalendarApplication>())
        {
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            StringBuilder stringBuilder = new StringBuilder(50);

            // Exactly two values must be bound, and only the second one is read.
            if (values != null && values.Length == 2)
            {
                CalendarAppointment calendarAppointment = values[1] as CalendarAppointment;

                if (calendarAppointment != null && calendarAppointment.HasInvitees)
                {
                    var account = application.GetAccount<ICalendarAccount>(calendarAppointment.Account);

                    if (account != null)
                    {
                        if (calendarAppointment.FolderId != null)
                        {
                            EventDataset eventDataset =
                                account.Events.GetEventDataset(calendarAppointment.ComponentIdentifier,
                                    calendarAppointment.FolderId.Value);

                            if (eventDataset != null)
                            {
                                // The dataset can hold several events for one component
                                // identifier; the one whose RecurrenceId equals the appointment's
                                // is used.
                                CalendarEvent calendarEvent = eventDataset.FirstOrDefault(c =>
                                    c.RecurrenceId == calendarAppointment.RecurrenceId);

                                if (calendarEvent != null)
                                {
                                    string firstAttendee = GetFirstAttendeeText(calendarEvent);
                                    int attendeesCount = calendarEvent.Attendees.Count;

                                    if (firstAttendee != null)
                                    {
                                        stringBuilder.Append(firstAttendee);

                                        // Example: an organizer display name and 3 attendees give
                                        // the name with the organizer label in parentheses, then
                                        // ", " and the localized format string filled with 2.
                                        if (attendeesCount > 1)
                                        {
                                            string plusSeveralOthers = localizationConverter.GetLocalizedText("OSM_RecipientsListPlusMoreButtonText");

                                            // When the format text lookup yields null, only the
                                            // leading name is shown.
                                            if (plusSeveralOthers != null)
                                            {
                                                stringBuilder.Append(", " + String.Format(plusSeveralOthers, attendeesCount - 1));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Reached when there is no organizer and no attendee with
                                        // a name or email; for example, 2 such attendees give "2",
                                        // a space and the attendees label.
                                        var attendeesString = localizationConverter.GetLocalizedText("OSM_InvitationAttendeesLabel");
                                        stringBuilder.Append(string.Format("{0} {1}", attendeesCount, attendeesString));
                                    }
                                }
                            }
                        }
                    }
                }
            }


            return stringBuilder.ToString();
        }

        /// <summary>
        /// Picks the leading text in this order: organizer display name, then organizer email, each
        /// followed by the localized organizer label in parentheses. Next comes the first attendee
        /// that has a display name or email, using the name when present. Returns null when none of
        /// these exist.
        /// </summary>
        private string GetFirstAttendeeText(CalendarEvent calendarEvent)
        {
            string result = null;

            if (!string.IsNullOrEmpty(calendarEvent.OrganizerDisplayName))
            {
                string organizerString = localizationConverter.GetLocalizedText("OSM_InvitationOrganizerLabel");
                result = calendarEvent.OrganizerDisplayName + " (" + organizerString + ")";
            }
            else if (!string.IsNullOrEmpty(calendarEvent.GetOrganizerEmail()))
            {
                string organizerString = localizationConverter.GetLocalizedText("OSM_InvitationOrganizerLabel");
                result = calendarEvent.GetOrganizerEmail() + " (" + organizerString + ")";
            }
            else
            {
                // Attendees with neither a name nor an email are skipped, so the summary never
                // leads with blank text.
                CalendarAttendee calendarAttendee = calendarEvent.Attendees.FirstOrDefault(a => !string.IsNullOrEmpty(a.DisplayName) || !string.IsNullOrEmpty(a.GetEmail()));

                if (calendarAttendee != null)
                {
                    if (!string.IsNullOrEmpty(calendarAttendee.DisplayName))
                    {
                        result = calendarAttendee.DisplayName;
                    }
                    else
                    {
                        result = calendarAttendee.GetEmail();
                    }
                }
            }

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
