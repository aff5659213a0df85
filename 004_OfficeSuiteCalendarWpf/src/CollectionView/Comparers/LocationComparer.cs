/*
 * Orders appointments by Location through UnicodeNoCaseSqlCollation. LocationGroup uses the same
 * call to decide membership, so sorting and grouping judge two locations alike.
 */
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Wpf.Comparers;
using OfficeSuite.Framework;

namespace OfficeSuite.Calendar.Wpf.CollectionView.Comparers
{
    internal class LocationComparer : BaseComparer<AppointmentLight>
    {
        public LocationComparer(SortDirection sortDirection) : base(sortDirection)
        {
        }

        protected override int CompareInternal(AppointmentLight x, AppointmentLight y)
        {
            return UnicodeNoCaseSqlCollation.Compare(x.Location, y.Location);
        }
    }
}
