/*
 * Groups mail summaries by MailImportance. ImportanceGrouping creates one ImportanceGroup for each
 * importance value that Get meets. Each group stores its value in its inherited Importance, and
 * Contains compares that value with the item's. CompositeImportanceComparer wraps
 * ImportanceComparer alone.
 */
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.CollectionView.Comparers;
using OfficeSuite.Organizer.Wpf.CollectionView;
using OfficeSuite.Organizer.Common.Enums;

using GroupingUnit = OfficeSuite.Organizer.Wpf.CollectionView.Grouping<OfficeSuite.Mail.Wpf.CollectionView.Groups.ImportanceGroup>;
using Option = OfficeSuite.Organizer.Wpf.CollectionView.IGrouping<OfficeSuite.Mail.Wpf.CollectionView.Groups.ImportanceGroup, OfficeSuite.Mail.Storage.Entities.MailMessageSummaryLight>;

namespace OfficeSuite.Mail.Wpf.CollectionView.Groups
{
	internal sealed class CompositeImportanceComparer : MailMessageCompositeComparer
	{
		public CompositeImportanceComparer(Framework.SortDirection sortDirection)
			: base(
				new List<IComparer<MailMessageSummaryLight>>
				{
					new ImportanceComparer(sortDirection) //Importance
				}
			)
		{

		}
	}

	internal sealed class ImportanceGroup : BaseGroup<ImportanceGroup>
	{
		internal ImportanceGroup(GroupingUnit groupObserver, MailImportance importance) : base(groupObserver)
		{
			base.Importance = importance;
		}

		public override bool Contains(MailMessageSummaryLight item)
		{
			// A CompareTo result of zero means the values are equal, so exactly one group matches
			// each importance value.
			return Importance.CompareTo(item.Importance) == 0;
		}
	}

	internal sealed class ImportanceGrouping : GroupingUnit, Option, IGroupObservable<ImportanceGroup>
	{
		/// <summary>
		/// Keyed by the enum value with the default comparer. Entries are created on demand and
		/// kept for the life of the grouping.
		/// </summary>
		private readonly Dictionary<MailImportance, ImportanceGroup> groups = new Dictionary<MailImportance, ImportanceGroup>();

		public ImportanceGroup Get(MailMessageSummaryLight item)
		{
			MailImportance importance = item.Importance;
			// The group is created only once for each value, so later items with that importance
			// get the same instance. For example, two high-importance messages share one group.
			if (!groups.ContainsKey(importance))
			{
				groups.Add(importance, new ImportanceGroup(this, importance));
			}

			return groups[importance];
		}
	}
}
