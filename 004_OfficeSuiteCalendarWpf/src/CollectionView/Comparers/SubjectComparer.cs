/*
 * Orders appointments by their Summary text, not a Subject property, through
 * UnicodeNoCaseSqlCollation. This is the same comparison SummaryGroup uses to decide which
 * appointments it holds.
 */
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Wpf.Comparers;
using OfficeSuite.Framework;

namespace OfficeSuite.Calendar.Wpf.CollectionView.Comparers
{
    internal class SubjectComparer : BaseComparer<AppointmentLight>
    {
        public SubjectComparer(SortDirection sortDirection) : base(sortDirection)
        {
        }

        protected override int CompareInternal(AppointmentLight x, AppointmentLight y)
        {
            return UnicodeNoCaseSqlCollation.Compare(x.Summary, y.Summary);
        }
    }
}
