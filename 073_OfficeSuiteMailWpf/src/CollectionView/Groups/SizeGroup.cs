/*
 * Size buckets. ULongRange is a range that includes both ends. A SizeGroup holds one range, its
 * SizeGroupType and a representative Size, and it takes an item when the item's size lies in its
 * range.
 */
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Wpf.CollectionView;

using GroupingUnit = OfficeSuite.Organizer.Wpf.CollectionView.Grouping<OfficeSuite.Mail.Wpf.CollectionView.Groups.SizeGroup>;

namespace OfficeSuite.Mail.Wpf.CollectionView.Groups
{
	public class ULongRange
	{
		public ulong Start { get; }
		public ulong End { get; }

		public ULongRange(ulong start, ulong end)
		{
			Start = start;
			End = end;
		}

		public bool IsWithin(ulong value)
		{
			// Both ends count: a range from 0 to 1024 takes 1024. If Start exceeds End, no value
			// matches.
			return Start <= value && End >= value;
		}
	}

	internal sealed class SizeGroup : BaseGroup<SizeGroup>
	{
		public ULongRange Range { get; }
		public SizeGroupType Type { get; }

		internal SizeGroup(GroupingUnit groupObserver, ulong size, ULongRange range, SizeGroupType sizeGroupType) : base(groupObserver)
		{
			Range = range;
			Type = sizeGroupType;
			base.Size = size;
		}

		public override bool Contains(MailMessageSummaryLight item)
		{
			return Range.IsWithin(item.Size);
		}
	}
}
