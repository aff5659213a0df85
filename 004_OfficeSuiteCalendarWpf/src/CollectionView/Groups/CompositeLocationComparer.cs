using System.Collections.Generic;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.CollectionView.Comparers;
using OfficeSuite.Framework;

namespace OfficeSuite.Calendar.Wpf.CollectionView.Groups
{
    /// <summary>
    /// Sorts by location first. The base adds Id and Account after it, so equal locations still
    /// come out in a fixed order.
    /// </summary>
    internal sealed class CompositeLocationComparer : AppointmentCompositeComparer
    {
        public CompositeLocationComparer(SortDirection sortDirection) :
            base(new List<IComparer<AppointmentLight>>
            {
                new LocationComparer(sortDirection)
            })
        {
        }
    }
}
