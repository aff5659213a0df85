/*
 * Groups mail summaries by whether their combined flags include Draft. DraftGrouping makes one
 * draft group and one non-draft group at construction. Get returns the group whose Draft bit
 * matches the item's and keeps the last matched group first. CompositeDraftComparer wraps
 * DraftComparer as its only comparer.
 */
using System.Collections.Generic;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.CollectionView.Comparers;
using OfficeSuite.Organizer.Wpf.CollectionView;

using GroupingUnit = OfficeSuite.Organizer.Wpf.CollectionView.Grouping<OfficeSuite.Mail.Wpf.CollectionView.Groups.DraftGroup>;
using Option = OfficeSuite.Organizer.Wpf.CollectionView.IGrouping<OfficeSuite.Mail.Wpf.CollectionView.Groups.DraftGroup, OfficeSuite.Mail.Storage.Entities.MailMessageSummaryLight>;

namespace OfficeSuite.Mail.Wpf.CollectionView.Groups
{
	internal sealed class CompositeDraftComparer : MailMessageCompositeComparer
	{
		public CompositeDraftComparer(Framework.SortDirection sortDirection)
			: base(
				new List<IComparer<MailMessageSummaryLight>>
				{
					new DraftComparer(sortDirection) //Draft
				}
			)
		{

		}
	}

	internal sealed class DraftGroup : BaseGroup<DraftGroup>
	{
		internal DraftGroup(GroupingUnit groupObserver, bool isDraft) : base(groupObserver)
		{
			base.OriginalFlags = isDraft ? Mail.Common.Enums.MailMessageFlags.Draft : Mail.Common.Enums.MailMessageFlags.None;
		}

		public override bool Contains(MailMessageSummaryLight item)
		{
			var BaseCombinedHasDraft = CombinedFlags.HasFlag(Mail.Common.Enums.MailMessageFlags.Draft);
			var ItemCombinedHasDraft = item.CombinedFlags.HasFlag(Mail.Common.Enums.MailMessageFlags.Draft);
			
			// Only the Draft bit is compared, so a draft that is also flagged or seen still
			// matches the draft group.
			return BaseCombinedHasDraft.CompareTo(ItemCombinedHasDraft) == 0;
		}
	}

	internal sealed class DraftGrouping : GroupingUnit, Option, IGroupObservable<DraftGroup>
	{
		private readonly DraftGroup[] groups;

		public DraftGrouping()
		{
			const bool IsDraft = true;
			const bool IsNotDraft = false;

			groups = new[] {
				new DraftGroup(this, IsDraft),
				new DraftGroup(this, IsNotDraft)
			};
		}

		public DraftGroup Get(MailMessageSummaryLight item)
		{
			// The two groups hold opposite Draft bits, so an item that misses groups[0] must be in
			// groups[1]. The swap puts the latest match first, so a run of drafts or a run of
			// non-drafts finds its group on the first Contains call.
			if (!groups[0].Contains(item))
			{
				DraftGroup temp = groups[1];
				groups[1] = groups[0];
				groups[0] = temp;
			}

			return groups[0];
		}
	}
}
