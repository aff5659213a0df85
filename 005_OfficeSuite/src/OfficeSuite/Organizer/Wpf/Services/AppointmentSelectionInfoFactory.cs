/*
 * Builds an AppointmentSelectionInfo describing the selected calendar occurrences, or returns null
 * when none are selected. For a single occurrence it checks whether the occurrence's folder is the
 * current principal's calendar. It then uses GetAttendeeStatus, with GetIsOrganizer comparing the
 * organizer email to the account's mail address, to set the organizer, attendee, recurrence and
 * cancellation flags. Several occurrences get only the multi-selection and event flags. In both
 * cases IsDeletable is false as soon as any occurrence's folder disallows editing.
 */
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.DataServices;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.ScheduleView.ViewModels;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Organizer.Wpf.Services
{
    internal class AppointmentSelectionInfoFactory : IAppointmentSelectionInfoFactory
    {
        private readonly IApplication application;

        public AppointmentSelectionInfoFactory(IApplication application)
        {
            this.application = application;
        }

        public AppointmentSelectionInfo CreateSelectionInfo(IReadOnlyList<IOccurrence> occurrences)
        {
            AppointmentSelectionInfo info = null;
            IOccurrence firstOccurrence = occurrences.FirstOrDefault();
            if (firstOccurrence != null)
            {
                info = new AppointmentSelectionInfo();
                if (occurrences.Count == 1)
                {
                    // Stays false when the account or the folder cannot be found.
                    bool isCurrentPrincipalCalendar = false;
                    var calendarAccount = application.GetAccount<ICalendarAccount>(firstOccurrence.Account);
                    if (calendarAccount != null)
                    {
                        var folder = calendarAccount.Folders.GetFolder(firstOccurrence.FolderId);
                        if (folder != null)
                        {
                            isCurrentPrincipalCalendar = folder.IsCurrentPrincipal;
                        }
                    }

                    ParticipationStatusLight attendeeStatus = GetAttendeeStatus(firstOccurrence, isCurrentPrincipalCalendar);

                    info.IsMultiSelection = false;
                    info.IsMeeting = firstOccurrence.IsMeeting;
                    info.IsEvent = !info.IsMeeting;
                    // Organizer and attendee are exclusive, and None or any status not listed
                    // leaves both false.
                    info.IsOrganizer = ParticipationStatusLight.Organizer == attendeeStatus;
                    info.IsAttendee = ParticipationStatusLight.Delegated == attendeeStatus ||
                                      ParticipationStatusLight.Tentative == attendeeStatus ||
                                      ParticipationStatusLight.Accepted == attendeeStatus ||
                                      ParticipationStatusLight.Declined == attendeeStatus;
                    // Every type other than Single counts as a recurrence, including
                    // Rootless.
                    info.IsRecurrence = firstOccurrence.OccurrenceType != OccurrenceType.Single;
                    info.IsSingleOccurrence = firstOccurrence.OccurrenceType == OccurrenceType.Single;
                    // A Rootless occurrence sets both IsRecurrence and IsRootlessEvent.
                    info.IsRootlessEvent = firstOccurrence.OccurrenceType == OccurrenceType.Rootless;
                    info.IsCancelled = firstOccurrence.EventStatus == ParticipationStatus.Cancelled;
                }
                else
                {
                    // Meeting, organizer, attendee and recurrence flags keep their default values
                    // for multi-selections.
                    info.IsMultiSelection = true;
                    info.IsEvent = true;
                    info.IsMultiSelection = true;
                }

                bool folderAllowsEdit = true;

                // The scan stops at the first read-only folder; occurrences whose account or
                // folder cannot be found count as editable.
                foreach (IOccurrence occurrence in occurrences)
                {
                    if (IsFolderReadOnly(occurrence))
                    {
                        folderAllowsEdit = false;
                        break;
                    }
                }

                info.IsDeletable = folderAllowsEdit;
            }

            return info;
        }

        /// <summary>
        /// Returns Organizer when there is no organizer email or it matches the account's address.
        /// Otherwise it returns the stored attendee status, else Tentative on the principal's
        /// calendar, else None. Example: a meeting organized by someone else with no stored status
        /// in the principal's folder gives Tentative, so IsAttendee is true.
        /// </summary>
        private ParticipationStatusLight GetAttendeeStatus(IOccurrence occurrence, bool isCurrentUserPrincipal)
        {
            ParticipationStatusLight attendeeStatus = ParticipationStatusLight.Organizer;
            if (!string.IsNullOrEmpty(occurrence.GetOrganizerEmail()) &&
                !GetIsOrganizer(occurrence))
            {
                attendeeStatus = ParticipationStatusLight.None;
                if (occurrence.AttendeeStatus != null)
                {
                    attendeeStatus = occurrence.AttendeeStatus.Value;
                }
                else if (isCurrentUserPrincipal)
                {
                    attendeeStatus = ParticipationStatusLight.Tentative;
                }
            }

            return attendeeStatus;
        }

        private bool GetIsOrganizer(IOccurrence occurrence)
        {
            // Uses the mail address of the occurrence's own account as the principal identity.
            string principalMailAddress = application?.GetMailAddress(occurrence.Account);
            return occurrence.OrganizerEmailEquals(principalMailAddress);
        }

        /// <summary>
        /// Read-only only when both the account and the folder are found and the folder cannot edit
        /// events.
        /// </summary>
        private bool IsFolderReadOnly(IOccurrence occurrence)
        {
            bool isReadOnly = false;
            var account = application.GetAccount<ICalendarAccount>(occurrence.Account);
            if (account != null)
            {
                var folder = account.Folders.GetFolder(occurrence.FolderId);
                if (folder != null)
                {
                    isReadOnly = !folder.CanEditEvents();
                }
            }

            return isReadOnly;
        }
    }
}
