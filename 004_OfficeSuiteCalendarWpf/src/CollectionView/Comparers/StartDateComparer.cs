/*
 * Orders appointments by StartDateTime through its own CompareTo, giving the plain ascending
 * result. CompositeStartDateComparer wraps it, and the direction goes to BaseComparer.
 */
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Wpf.Comparers;
using OfficeSuite.Framework;

namespace OfficeSuite.Calendar.Wpf.CollectionView.Comparers
{
    internal class StartDateComparer : BaseComparer<AppointmentLight>
    {
        public StartDateComparer(SortDirection sortDirection) : base(sortDirection)
        {
        }

        protected override int CompareInternal(AppointmentLight x, AppointmentLight y)
        {
            return x.StartDateTime.CompareTo(y.StartDateTime);
        }
    }
}
