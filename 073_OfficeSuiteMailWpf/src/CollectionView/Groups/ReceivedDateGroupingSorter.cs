/*
 * Groups mail summaries into date ranges by delivery date. ReceivedDateGrouping builds on
 * DateGrouping and supplies CreateGroup, which makes a ReceivedDateGroup holding a TimeRange, a
 * DateGroupType and a representative date. An item belongs to a group when its LocalDeliveryDate
 * falls within that range. ReceivedDateComparer wraps LocalDeliveryDateComparer as its only
 * comparer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.CollectionView.Comparers;
using OfficeSuite.Organizer.Wpf.CollectionView;
using OfficeSuite.Organizer.Wpf.CollectionView.Groups;

using GroupingUnit = OfficeSuite.Organizer.Wpf.CollectionView.Grouping<OfficeSuite.Mail.Wpf.CollectionView.Groups.ReceivedDateGroup>;
using Option = OfficeSuite.Organizer.Wpf.CollectionView.IGrouping<OfficeSuite.Mail.Wpf.CollectionView.Groups.ReceivedDateGroup, OfficeSuite.Mail.Storage.Entities.MailMessageSummaryLight>;

namespace OfficeSuite.Mail.Wpf.CollectionView.Groups
{
	internal sealed class ReceivedDateComparer : MailMessageCompositeComparer
	{
		public ReceivedDateComparer(Framework.SortDirection sortDirection)
			: base(
				new List<IComparer<MailMessageSummaryLight>>
				{
					new LocalDeliveryDateComparer(sortDirection) //ReceivedDate
				}
			)
		{

		}
	}

	[DebuggerDisplay("{Type}")]
	public sealed class ReceivedDateGroup : MailMessageSummaryLight, IGroup<MailMessageSummaryLight>
	{
		private readonly GroupingUnit groupObserver;
		private readonly Expandable<ReceivedDateGroup> expanable;

		public TimeRange Range { get; }

		internal ReceivedDateGroup(GroupingUnit groupObserver, DateGroupType type, DateTime receivedDate, TimeRange range) : base()
		{
			this.expanable = new Expandable<ReceivedDateGroup>(this, groupObserver);
			this.groupObserver = groupObserver;

			Range = range;
			// ToUniversalTime treats a date whose Kind is Unspecified as local time. The caller's
			// startDate and endDate should therefore carry a Kind that matches what they mean.
			base.UtcDeliveryDate = receivedDate.ToUniversalTime();
			this.Type = type;
		}

		public bool Contains(MailMessageSummaryLight item)
		{
			return Range.IsWithin(item.LocalDeliveryDate);
		}

		public bool IsExpanded
		{
			get { return expanable.IsExpanded; }
			set { expanable.IsExpanded = value; }
		}

		public DateGroupType Type { get; }
	}

	public sealed class ReceivedDateGrouping : DateGrouping<ReceivedDateGroup, MailMessageSummaryLight>
	{
		public ReceivedDateGrouping(DateTime today, Framework.SortDirection sortDirection, IComparer<MailMessageSummaryLight> comparer) :
			base(today, sortDirection, comparer)
		{

		}

		protected override MailMessageSummaryLight CreateGroup(DateTime startDate, DateTime endDate, Framework.SortDirection direction, DateGroupType type)
		{
			// The representative date is the edge of the range that comes first in the sort
			// direction. For a range from the 1st to the 7th, ascending gives the 1st and
			// descending gives the 7th.
			return new ReceivedDateGroup(this, type,
				direction == Framework.SortDirection.Ascending ? startDate : endDate,
				new TimeRange(startDate, endDate)
			);
		}
	}
}
