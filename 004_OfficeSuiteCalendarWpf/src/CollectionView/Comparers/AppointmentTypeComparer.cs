/*
 * Orders appointments by AppointmentType using that value's own CompareTo, which gives the plain
 * ascending result; the SortDirection is passed on to BaseComparer.
 */
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Wpf.Comparers;

namespace OfficeSuite.Calendar.Wpf.CollectionView.Comparers
{
    internal sealed class AppointmentTypeComparer : BaseComparer<AppointmentLight>
    {
        public AppointmentTypeComparer(SortDirection sortDirection) : base(sortDirection)
        {
        }

        protected override int CompareInternal(AppointmentLight x, AppointmentLight y)
        {
            return x.AppointmentType.CompareTo(y.AppointmentType);
        }
    }
}
