/*
 * Groups mail summaries by recipient text. ToGrouping creates a ToGroup the first time Get sees a
 * ToCache value and reuses it afterwards, with keys that ignore case. Each group stores the text
 * in its own ToCache, and Contains compares that with the item's. CompositeToComparer wraps
 * ToComparer as its only comparer.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.CollectionView.Comparers;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Wpf.CollectionView;
using GroupingUnit = OfficeSuite.Organizer.Wpf.CollectionView.Grouping<OfficeSuite.Mail.Wpf.CollectionView.Groups.ToGroup>;
using Option = OfficeSuite.Organizer.Wpf.CollectionView.IGrouping<OfficeSuite.Mail.Wpf.CollectionView.Groups.ToGroup, OfficeSuite.Mail.Storage.Entities.MailMessageSummaryLight>;

namespace OfficeSuite.Mail.Wpf.CollectionView.Groups
{
	internal sealed class CompositeToComparer : MailMessageCompositeComparer
	{
		public CompositeToComparer(Framework.SortDirection sortDirection)
			: base(
				new List<IComparer<MailMessageSummaryLight>>
				{
					new ToComparer(sortDirection) //To
				}
			)
		{

		}
	}

	internal sealed class ToGroup : BaseGroup<ToGroup>
	{
		internal ToGroup(GroupingUnit groupObserver, string to) : base(groupObserver)
		{
			ToCache = to;
		}

		public override bool Contains(MailMessageSummaryLight item)
		{
			// Membership uses the case-insensitive collation, and Get keys groups ignoring case
			// as well, so addresses differing only in case share one group.
			return UnicodeNoCaseSqlCollation.Compare(ToCache, item.ToCache) == 0;
		}
	}

	internal sealed class ToGrouping : GroupingUnit, Option, IGroupObservable<ToGroup>
	{
		/// <summary>
		/// Entries are never removed, so there is one group for each distinct recipient text for
		/// the life of the grouping.
		/// </summary>
		private readonly Dictionary<string, ToGroup> groups = new Dictionary<string, ToGroup>(StringComparer.OrdinalIgnoreCase);

		public ToGroup Get(MailMessageSummaryLight item)
		{
			// Null recipient text becomes the empty-string key, so all such messages form one
			// group.
			string to = item.ToCache ?? string.Empty;

			if (!groups.ContainsKey(to))
			{
				groups.Add(to, new ToGroup(this, to));
			}

			return groups[to];
		}
	}
}
