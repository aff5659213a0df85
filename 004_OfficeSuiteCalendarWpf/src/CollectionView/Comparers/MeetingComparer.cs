/*
 * Orders appointments by IsMeeting through its own CompareTo; the direction is passed on to
 * BaseComparer. For a bool, false sorts before true in the ascending result.
 */
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Wpf.Comparers;

namespace OfficeSuite.Calendar.Wpf.CollectionView.Comparers
{
    internal sealed class MeetingComparer : BaseComparer<AppointmentLight>
    {
        public MeetingComparer(SortDirection sortDirection) : base(sortDirection)
        {
        }

        protected override int CompareInternal(AppointmentLight x, AppointmentLight y)
        {
            return x.IsMeeting.CompareTo(y.IsMeeting);
        }
    }
}
