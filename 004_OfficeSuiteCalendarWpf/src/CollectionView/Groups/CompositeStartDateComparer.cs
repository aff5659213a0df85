using System.Collections.Generic;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.CollectionView.Comparers;
using OfficeSuite.Framework;

namespace OfficeSuite.Calendar.Wpf.CollectionView.Groups
{
    /// <summary>
    /// Sorts by start date first. The base adds Id and Account after it, so appointments with the
    /// same start time keep a fixed order.
    /// </summary>
    internal sealed class CompositeStartDateComparer : AppointmentCompositeComparer
    {
        public CompositeStartDateComparer(SortDirection sortDirection) :
            base(new List<IComparer<AppointmentLight>>
            {
                new StartDateComparer(sortDirection)
            })
        {
        }
    }
}
