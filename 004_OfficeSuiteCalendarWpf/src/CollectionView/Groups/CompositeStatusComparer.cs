using System.Collections.Generic;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.CollectionView.Comparers;
using OfficeSuite.Framework;

namespace OfficeSuite.Calendar.Wpf.CollectionView.Groups
{
    /// <summary>
    /// Sorts by attendee status first. The base adds Id and Account after it, so equal statuses
    /// still come out in a fixed order.
    /// </summary>
    internal sealed class CompositeStatusComparer : AppointmentCompositeComparer
    {
        public CompositeStatusComparer(SortDirection sortDirection) :
            base(new List<IComparer<AppointmentLight>>
            {
                new StatusComparer(sortDirection)
            })
        {
        }
    }
}
