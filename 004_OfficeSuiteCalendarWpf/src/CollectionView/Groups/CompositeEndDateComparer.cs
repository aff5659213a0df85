/*
 * Sorts appointments by end date alone in the requested direction, wrapped as a single-entry
 * composite comparer for the end-date sort.
 */
using System.Collections.Generic;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.CollectionView.Comparers;
using OfficeSuite.Framework;

namespace OfficeSuite.Calendar.Wpf.CollectionView.Groups
{
    internal sealed class CompositeEndDateComparer : AppointmentCompositeComparer
    {
        public CompositeEndDateComparer(SortDirection sortDirection)
            : base(new List<IComparer<AppointmentLight>>
            {
                new EndDateComparer(sortDirection),
            })
        {
        }
    }
}
