/*
 * Orders appointments by IsRecurring through its own CompareTo; the direction is passed on to
 * BaseComparer. For a bool, false sorts before true in the ascending result.
 */
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Wpf.Comparers;
using OfficeSuite.Framework;

namespace OfficeSuite.Calendar.Wpf.CollectionView.Comparers
{
    internal sealed class RecurringComparer : BaseComparer<AppointmentLight>
    {
        public RecurringComparer(SortDirection sortDirection) : base(sortDirection)
        {
        }

        protected override int CompareInternal(AppointmentLight x, AppointmentLight y)
        {
            return x.IsRecurring.CompareTo(y.IsRecurring);
        }
    }
}
