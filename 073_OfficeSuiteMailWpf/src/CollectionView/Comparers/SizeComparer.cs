/*
 * Orders mail summaries by Size through its CompareTo and leaves the sort direction to
 * BaseComparer. SizeGroup stores its bucket size in the same field.
 */
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Wpf.Comparers;

namespace OfficeSuite.Mail.Wpf.CollectionView.Comparers
{
	internal class SizeComparer : BaseComparer<MailMessageSummaryLight>
	{
		public SizeComparer(Framework.SortDirection sortDirection) : base(sortDirection)
		{
			//Dummy
		}

		protected override int CompareInternal(MailMessageSummaryLight x, MailMessageSummaryLight y)
		{
			return x.Size.CompareTo(y.Size);
		}
	}
}
