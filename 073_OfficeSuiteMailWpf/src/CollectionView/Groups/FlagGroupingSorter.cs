/*
 * Groups mail summaries into flagged and unflagged by the Flagged bit of their combined flags.
 * FlagGrouping creates both groups at construction. Get returns the group that matches the item
 * and swaps the pair so the last match stays first. CompositeFlagComparer wraps FlagComparer as
 * its only comparer.
 */
using System.Collections.Generic;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.CollectionView.Comparers;
using OfficeSuite.Organizer.Wpf.CollectionView;

using GroupingUnit = OfficeSuite.Organizer.Wpf.CollectionView.Grouping<OfficeSuite.Mail.Wpf.CollectionView.Groups.FlagGroup>;
using Option = OfficeSuite.Organizer.Wpf.CollectionView.IGrouping<OfficeSuite.Mail.Wpf.CollectionView.Groups.FlagGroup, OfficeSuite.Mail.Storage.Entities.MailMessageSummaryLight>;

namespace OfficeSuite.Mail.Wpf.CollectionView.Groups
{
	internal sealed class CompositeFlagComparer : MailMessageCompositeComparer
	{
		public CompositeFlagComparer(Framework.SortDirection sortDirection)
			: base(
				new List<IComparer<MailMessageSummaryLight>>
				{
					new FlagComparer(sortDirection) //Flagged
				}
			)
		{

		}
	}

	internal sealed class FlagGroup : BaseGroup<FlagGroup>
	{
		internal FlagGroup(GroupingUnit groupObserver, bool flagged) : base(groupObserver)
		{
			base.OriginalFlags = flagged ? Mail.Common.Enums.MailMessageFlags.Flagged : Mail.Common.Enums.MailMessageFlags.None;
		}

		public override bool Contains(MailMessageSummaryLight item)
		{
			var BaseCombinedHasFlagged = CombinedFlags.HasFlag(Mail.Common.Enums.MailMessageFlags.Flagged);
			var ItemCombinedHasFlagged = item.CombinedFlags.HasFlag(Mail.Common.Enums.MailMessageFlags.Flagged);

			// Only the Flagged bit counts, so flags such as Seen or Draft never split a group.
			return BaseCombinedHasFlagged.CompareTo(ItemCombinedHasFlagged) == 0;
		}
	}

	internal sealed class FlagGrouping : GroupingUnit, Option, IGroupObservable<FlagGroup>
	{
		private readonly FlagGroup[] groups;

		public FlagGrouping()
		{
			const bool Flagged = true;
			const bool NotFlagged = false;

			groups = new[] {
				new FlagGroup(this, Flagged),
				new FlagGroup(this, NotFlagged)
			};
		}

		public FlagGroup Get(MailMessageSummaryLight item)
		{
			// The groups carry opposite Flagged bits, so a miss on groups[0] means groups[1] is
			// right without a second check. For example, the items flagged, unflagged, unflagged
			// cost one swap, which happens at the second item.
			if (!groups[0].Contains(item))
			{
				FlagGroup temp = groups[1];
				groups[1] = groups[0];
				groups[0] = temp;
			}
			return groups[0];
		}
	}
}
