/*
 * Orders appointments by AttendeeStatusEnum. For an enum, CompareTo ranks by the underlying
 * numeric value, and StatusGroup fills the same property so its headers sort alongside.
 */
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Wpf.Comparers;
using OfficeSuite.Framework;

namespace OfficeSuite.Calendar.Wpf.CollectionView.Comparers
{
    internal sealed class StatusComparer : BaseComparer<AppointmentLight>
    {
        public StatusComparer(SortDirection sortDirection) : base(sortDirection)
        {
        }

        protected override int CompareInternal(AppointmentLight x, AppointmentLight y)
        {
            return x.AttendeeStatusEnum.CompareTo(y.AttendeeStatusEnum);
        }
    }
}
