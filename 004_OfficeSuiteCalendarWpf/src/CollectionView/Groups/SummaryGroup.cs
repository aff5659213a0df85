/*
 * A header for one subject. It copies the text into Summary so SubjectComparer can place it among
 * appointments, and it claims each appointment whose Summary the collation rates equal.
 */
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Wpf.CollectionView;

namespace OfficeSuite.Calendar.Wpf.CollectionView.Groups
{
    internal sealed class SummaryGroup : BaseGroup<SummaryGroup>
    {
        internal SummaryGroup(Grouping<SummaryGroup> groupObserver, string summary) : base(groupObserver)
        {
            Summary = summary;
        }
        public override bool Contains(AppointmentLight item)
        {
            return UnicodeNoCaseSqlCollation.Compare(Summary, item.Summary) == 0;
        }
    }
}
