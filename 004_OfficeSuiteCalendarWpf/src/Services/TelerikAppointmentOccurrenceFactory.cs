/*
 * Builds CalendarAppointment instances for one account and folder by wrapping calendar events in
 * schedule view adapters. The three public creators differ only in the adapter they use: a lone
 * event, an event tied to a root adapter, or a whole dataset. All of them funnel into
 * CreateOccurrence, which derives the current user's invitee state and the attendee flags from the
 * event and copies the folder's color, principal flag and id onto the result. For a recurrence,
 * the state is taken from the dataset's root event.
 */
using System.Linq;
using QuareFen.Wpf.Dialogs;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Attributes;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Storage.Enums;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Wpf.Controls.BodyContainer;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces;
using OfficeSuite.Calendar.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Core;

namespace OfficeSuite.Calendar.Wpf.Services
{
    internal class TelerikAppointmentOccurrenceFactory : IAppointmentOccurrenceFactory
    {
        private readonly ICalendarApplication application;
        private readonly Account account;
        private readonly Folder folder;
        
        public TelerikAppointmentOccurrenceFactory(ICalendarApplication application, Account account, Folder folder)
        {
            this.application = application;
            this.account = account;
            this.folder = folder;
        }

        private bool GetIsOrganizer(CalendarEvent calendarEvent)
        {
            // If the application is null, the address is null and the comparison is left to
            // OrganizerEmailEquals.
            string accountEmail = application?.GetMailAddress(this.account);
            return calendarEvent.OrganizerEmailEquals(accountEmail);
        }

        private AppointmentInviteeStateType GetAttendeeStatus(CalendarEvent calendarEvent, bool isCurrentUserPrincipal)
        {
            AppointmentInviteeStateType inviteeStateType = AppointmentInviteeStateType.unknown;

            // The state stays unknown when the event has no organizer address or the account is
            // its organizer. For example, an event without an organizer email returns unknown even
            // if the user is listed as an attendee.
            if (!string.IsNullOrEmpty(calendarEvent.GetOrganizerEmail()) && !GetIsOrganizer(calendarEvent))
            {
                inviteeStateType = AppointmentInviteeStateType.notresponded;

                string accountEmail = application?.GetMailAddress(this.account);

                CalendarAttendee attendee = calendarEvent.Attendees.FirstOrDefault(x => x.EmailEquals(accountEmail));

                // A listed attendee's own participation status wins. Otherwise a user whose folder
                // is the current principal counts as accepted, and anyone else as not responded.
                if (attendee != null)
                {
                    inviteeStateType = attendee.ParticipationStatusEnum.ToInviteeStateType();
                }
                else if (isCurrentUserPrincipal)
                {
                    inviteeStateType = AppointmentInviteeStateType.accepted;
                }
            }

            return inviteeStateType;
        }

        private CalendarAppointment CreateOccurrence(ITelerikAppointmentData adapter,
            CalendarEvent calendarEvent)
        {
            AppointmentInviteeStateType inviteeStateType = GetAttendeeStatus(calendarEvent,
                this.folder.IsCurrentPrincipal);
            bool hasAttendees = calendarEvent.Attendees.Any();
            // Uses string inequality, so an attendee whose address differs from the organizer's
            // only in letter case still counts as an invitee.
            bool hasInvitees = calendarEvent.Attendees.Any(a => a.GetEmail() != calendarEvent.GetOrganizerEmail());
            
            CalendarAppointment appointment = new CalendarAppointment(adapter, this.application, this.folder.Color,  this.folder.IsCurrentPrincipal, inviteeStateType, hasAttendees, hasInvitees)
            {
                Account = this.account,
                FolderId = this.folder.Id
            };

            return appointment;
        }

        public CalendarAppointment CreateRootlessOccurrence(CalendarEvent calendarEvent)
        {
            EventToTelerikAdapter eventAsAppointmentData = new EventToTelerikAdapter(calendarEvent);
            return CreateOccurrence(eventAsAppointmentData, calendarEvent);
        }

        public CalendarAppointment CreateOverriddenOccurrence(CalendarEvent calendarEvent, EventToTelerikAdapter root)
        {
            EventToTelerikAdapter eventAsAppointmentData = new EventToTelerikAdapter(calendarEvent, root);
            return CreateOccurrence(eventAsAppointmentData, calendarEvent);
        }

        public CalendarAppointment CreateRecurrence(EventDataset dataset)
        {
            // The adapter receives this factory, which carries the same application, account and
            // folder.
            EventDatasetToTelerikAdapter recurringEventAsAppointment = new EventDatasetToTelerikAdapter(dataset, this);
            return CreateOccurrence(recurringEventAsAppointment, dataset.Root);
        }
    }
}
