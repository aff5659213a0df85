/*
 * Orders appointments by EndDateTime through its own CompareTo, giving the plain ascending result;
 * the SortDirection is only passed on to BaseComparer.
 */
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Wpf.Comparers;

namespace OfficeSuite.Calendar.Wpf.CollectionView.Comparers
{
    internal class EndDateComparer : BaseComparer<AppointmentLight>
    {
        public EndDateComparer(SortDirection sortDirection) : base(sortDirection)
        {
        }

        protected override int CompareInternal(AppointmentLight x, AppointmentLight y)
        {
            return x.EndDateTime.CompareTo(y.EndDateTime);
        }
    }
}
