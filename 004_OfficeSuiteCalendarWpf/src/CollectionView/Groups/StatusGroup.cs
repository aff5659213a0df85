/*
 * A header for one attendee status. It copies the status into AttendeeStatusEnum so StatusComparer
 * can place it, and it claims each appointment whose status compares equal.
 */
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Wpf.CollectionView;

namespace OfficeSuite.Calendar.Wpf.CollectionView.Groups
{
    internal sealed class StatusGroup : BaseGroup<StatusGroup>
    {
        internal StatusGroup(Grouping<StatusGroup> groupObserver, Organizer.Common.Enums.ParticipationStatusLight status)
            : base(groupObserver)
        {
            AttendeeStatusEnum = status;
        }

        public override bool Contains(AppointmentLight item)
        {
            return AttendeeStatusEnum.CompareTo(item.AttendeeStatusEnum) == 0;
        }
    }
}
