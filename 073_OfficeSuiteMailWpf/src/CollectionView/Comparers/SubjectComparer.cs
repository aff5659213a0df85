/*
 * Orders mail summaries by Subject with the case-insensitive collation that SubjectGroup.Contains
 * also uses, so sorting and grouping by subject treat case alike.
 */
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Wpf.Comparers;

namespace OfficeSuite.Mail.Wpf.CollectionView.Comparers
{
	internal class SubjectComparer : BaseComparer<MailMessageSummaryLight>
	{
		public SubjectComparer(Framework.SortDirection sortDirection) : base(sortDirection)
		{
			//Dummy
		}

		protected override int CompareInternal(MailMessageSummaryLight x, MailMessageSummaryLight y)
		{
			return UnicodeNoCaseSqlCollation.Compare(x.Subject, y.Subject);
		}
	}
}
