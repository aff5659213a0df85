/*
 * Orders mail summaries by LocalDeliveryDate through that value's own CompareTo, and passes the
 * sort direction to BaseComparer. ReceivedDateComparer wraps this comparer.
 */
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Wpf.Comparers;

namespace OfficeSuite.Mail.Wpf.CollectionView.Comparers
{
	internal class LocalDeliveryDateComparer : BaseComparer<MailMessageSummaryLight>
	{
		public LocalDeliveryDateComparer(Framework.SortDirection sortDirection) : base(sortDirection)
		{
			//Dummy
		}

		protected override int CompareInternal(MailMessageSummaryLight x, MailMessageSummaryLight y)
		{
			return x.LocalDeliveryDate.CompareTo(y.LocalDeliveryDate);
		}
	}
}
