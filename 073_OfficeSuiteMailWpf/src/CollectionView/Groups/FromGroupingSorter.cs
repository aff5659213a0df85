/*
 * Groups mail summaries by sender text. FromGrouping creates a FromGroup the first time Get sees a
 * sender and reuses it afterwards, with dictionary keys that ignore case. Each group stores the
 * sender in SenderCache, the field FromComparer sorts on, so a header compares like its members.
 * CompositeFromComparer wraps FromComparer as its only comparer.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.CollectionView.Comparers;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Wpf.CollectionView;

using GroupingUnit = OfficeSuite.Organizer.Wpf.CollectionView.Grouping<OfficeSuite.Mail.Wpf.CollectionView.Groups.FromGroup>;
using Option = OfficeSuite.Organizer.Wpf.CollectionView.IGrouping<OfficeSuite.Mail.Wpf.CollectionView.Groups.FromGroup, OfficeSuite.Mail.Storage.Entities.MailMessageSummaryLight>;

namespace OfficeSuite.Mail.Wpf.CollectionView.Groups
{
	internal sealed class CompositeFromComparer : MailMessageCompositeComparer
	{
		public CompositeFromComparer(Framework.SortDirection sortDirection)
			: base(
				new List<IComparer<MailMessageSummaryLight>>
				{
					new FromComparer(sortDirection) //From
				}
			)
		{

		}
	}

	internal sealed class FromGroup : BaseGroup<FromGroup>
	{
		internal FromGroup(GroupingUnit groupObserver, string from) : base(groupObserver)
		{
			base.SenderCache = from;
		}

		public override bool Contains(MailMessageSummaryLight item)
		{
			// This comparison ignores case, and Get keys groups by sender ignoring case as well, so
			// senders differing only in case share one group.
			return UnicodeNoCaseSqlCollation.Compare(SenderCache, item.SenderCache) == 0;
		}
	}

	internal sealed class FromGrouping : GroupingUnit, Option, IGroupObservable<FromGroup>
	{
		/// <summary>
		/// Groups are added but never removed, so the dictionary holds one entry for each distinct
		/// sender the grouping has seen.
		/// </summary>
		private readonly Dictionary<string, FromGroup> groups = new Dictionary<string, FromGroup>(StringComparer.OrdinalIgnoreCase);

		public FromGroup Get(MailMessageSummaryLight item)
		{
			// A null sender is keyed as the empty string, so all messages without a sender share
			// one group.
			string from = item.SenderCache ?? string.Empty;
			if (!groups.ContainsKey(from))
			{
				// The first spelling seen names the group: "Ann" and then "ANN" map to one group
				// whose SenderCache stays "Ann".
				groups.Add(from, new FromGroup(this, from));
			}
			return groups[from];
		}
	}
}
