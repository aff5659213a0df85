/*
 * Orders mail summaries by sender text with the case-insensitive collation that FromGroup.Contains
 * also uses. The sort direction is handed to BaseComparer.
 */
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Wpf.Comparers;

namespace OfficeSuite.Mail.Wpf.CollectionView.Comparers
{
	internal class FromComparer : BaseComparer<MailMessageSummaryLight>
	{
		public FromComparer(Framework.SortDirection sortDirection) : base(sortDirection)
		{
			//Dummy
		}

		protected override int CompareInternal(MailMessageSummaryLight x, MailMessageSummaryLight y)
		{
			return UnicodeNoCaseSqlCollation.Compare(x.SenderCache, y.SenderCache);
		}
	}
}
