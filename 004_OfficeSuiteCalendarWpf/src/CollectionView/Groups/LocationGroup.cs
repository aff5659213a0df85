/*
 * A header for one location. It copies the location into its own Location field so location
 * comparers can place it among appointments, and it claims each appointment whose Location the
 * collation rates equal.
 */
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Wpf.CollectionView;

namespace OfficeSuite.Calendar.Wpf.CollectionView.Groups
{
    internal sealed class LocationGroup : BaseGroup<LocationGroup>
    {
        internal LocationGroup(Grouping<LocationGroup> groupObserver, string location) : base(groupObserver)
        {
            Location = location;
        }
        public override bool Contains(AppointmentLight item)
        {
            return UnicodeNoCaseSqlCollation.Compare(Location, item.Location) == 0;
        }
    }
}
