/*
 * Groups mail summaries into read and unread by the Seen bit of their combined flags.
 * UnreadGrouping creates both groups up front. Get returns the group whose Seen bit matches the
 * item's and moves it to the front. CompositeUnreadComparer wraps UnreadComparer as its only
 * comparer.
 */
using System.Collections.Generic;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.CollectionView.Comparers;
using OfficeSuite.Organizer.Wpf.CollectionView;

using GroupingUnit = OfficeSuite.Organizer.Wpf.CollectionView.Grouping<OfficeSuite.Mail.Wpf.CollectionView.Groups.UnreadGroup>;
using Option = OfficeSuite.Organizer.Wpf.CollectionView.IGrouping<OfficeSuite.Mail.Wpf.CollectionView.Groups.UnreadGroup, OfficeSuite.Mail.Storage.Entities.MailMessageSummaryLight>;

namespace OfficeSuite.Mail.Wpf.CollectionView.Groups
{
	internal sealed class CompositeUnreadComparer : MailMessageCompositeComparer
	{
		public CompositeUnreadComparer(Framework.SortDirection sortDirection)
			: base(
				new List<IComparer<MailMessageSummaryLight>>
				{
					new UnreadComparer(sortDirection) //Is Read
				}
			)
		{

		}
	}

	internal sealed class UnreadGroup : BaseGroup<UnreadGroup>
	{
		internal UnreadGroup(GroupingUnit groupObserver, bool unread) : base(groupObserver)
		{
			// Unread means that Seen is absent: the unread group carries no flags and the read
			// group carries Seen.
			base.OriginalFlags = unread ? Mail.Common.Enums.MailMessageFlags.None : Mail.Common.Enums.MailMessageFlags.Seen;
		}

		public override bool Contains(MailMessageSummaryLight item)
		{
			var BaseCombinedHasRead = CombinedFlags.HasFlag(Mail.Common.Enums.MailMessageFlags.Seen);
			var ItemCombinedHasRead = item.CombinedFlags.HasFlag(Mail.Common.Enums.MailMessageFlags.Seen);

			return BaseCombinedHasRead.CompareTo(ItemCombinedHasRead) == 0;
		}
	}

	internal sealed class UnreadGrouping : GroupingUnit, Option, IGroupObservable<UnreadGroup>
	{
		private readonly UnreadGroup[] groups;

		public UnreadGrouping()
		{
			const bool heUnreads = true;
			const bool heReads = false;

			groups = new[] {
				new UnreadGroup(this, heUnreads),
				new UnreadGroup(this, heReads)
			};
		}

		public UnreadGroup Get(MailMessageSummaryLight item)
		{
			// The two groups hold opposite Seen bits, so an item that misses groups[0] belongs to
			// groups[1]. After the swap, a run of unread messages, for example, finds its group on
			// the first Contains call.
			if (!groups[0].Contains(item))
			{
				UnreadGroup temp = groups[1];
				groups[1] = groups[0];
				groups[0] = temp;
			}

			return groups[0];
		}
	}
}
