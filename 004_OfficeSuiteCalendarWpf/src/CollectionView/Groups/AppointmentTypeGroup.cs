/*
 * Represents one appointment type as a group in the type-grouped list; an appointment belongs to
 * it when its type compares equal to the group's own AppointmentType.
 */
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Enums;
using OfficeSuite.Organizer.Wpf.CollectionView;
using System;

namespace OfficeSuite.Calendar.Wpf.CollectionView.Groups
{
    internal sealed class AppointmentTypeGroup : BaseGroup<AppointmentTypeGroup>
    {
        internal AppointmentTypeGroup(Grouping<AppointmentTypeGroup> groupObserver, AppointmentLightType appointmentType)
           : base(groupObserver)
        {
            // Only Recurring and IsMeeting set extra fields on the group; other types leave
            // Frequency and AttendeesCount at their defaults.
            if (appointmentType == AppointmentLightType.Recurring)
            {
                Frequency = Domain.RecurrenceFrequency.Unspecified;
            }
            else if (appointmentType == AppointmentLightType.IsMeeting)
            {
                AttendeesCount = 1;
            }
        }

        public override bool Contains(AppointmentLight item)
        {
            return AppointmentType.CompareTo(item.AppointmentType) == 0;
        }
    }
}
