/*
 * Splits time into date buckets relative to a given day, from Older through past weeks, yesterday,
 * today and tomorrow to BeyondNextMonth, and finds the bucket that holds an item. The constructor
 * creates each bucket through the abstract CreateGroup, then sorts them with the comparer that
 * IndexOf later binary-searches with. Get remembers the last index, so items fed in sorted order
 * usually resolve with a single Contains check.
 */
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Wpf.CollectionView;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Organizer.Wpf.CollectionView.Groups
{
	public abstract class DateGrouping<TGroup, TEntity> : Grouping<TGroup>, CollectionView.IGrouping<TGroup, TEntity>
		where TGroup : TEntity, IGroup<TEntity>
		where TEntity : class
	{
		private readonly IComparer<TEntity> comparer;
		internal IEnumerable<TGroup> Groups => groups.Cast<TGroup>();
		/// <summary>
		/// Index of the group last returned by Get; starting at -1 makes the first fast-path check
		/// look at groups[0].
		/// </summary>
		private int lastIndex = -1;

		protected abstract TEntity CreateGroup(DateTime startDate, DateTime endDate, SortDirection direction, DateGroupType type);

		private readonly List<TEntity> groups = new();

		/// <summary>
		/// Create a list of groups. Groups are a nested format
		/// </summary>
		public DateGrouping(DateTime today, SortDirection sortDirection, IComparer<TEntity> comparer)
		{
			var startOfWeek = FirstDayOfWeek(today.Date);
			var nextWeek = startOfWeek.AddDays(7);

			var startOfMonth = new DateTime(today.Year, today.Month, 1);
			var startOfNextMonth = startOfMonth.AddMonths(1);

			var start = today.Date.AddDays(1);
			var end = start.AddDays(1);
			// Each range ends one tick before the next starts, so adjacent buckets neither overlap
			// nor leave a gap.
			groups.Add(CreateGroup(start, new(end.Ticks - 1), sortDirection, DateGroupType.Tomorrow));
			start = end;

			//The rest of the week
			while (end < nextWeek)
			{
				// Example with Monday as the first day and today a Wednesday: tomorrow is
				// Thursday, then this loop adds Friday, Saturday and Sunday and stops at Monday.
				end = end.AddDays(1);
				groups.Add(CreateGroup(start, new(end.Ticks - 1), sortDirection, DateGroupType.DayOfWeek));
				start = end;
			}

			var type = DateGroupType.NextWeek;
			for (int i = 0; i < 3; i++)
			{
				end = FirstDayOfWeek(end.AddDays(7));
				groups.Add(CreateGroup(start, new(end.Ticks - 1), sortDirection, type--));
				start = end;
			}

			//Fill months
			if (end < startOfNextMonth)
			{
				// Runs only when the three weeks end before next month starts; otherwise NextMonth
				// starts wherever the weeks stopped.
				end = startOfNextMonth;
				groups.Add(CreateGroup(start, new(end.Ticks - 1), sortDirection, DateGroupType.LaterThisMonth));
				start = startOfNextMonth;
			}
			end = startOfNextMonth.AddMonths(1);
			groups.Add(CreateGroup(start, new(end.Ticks - 1), sortDirection, DateGroupType.NextMonth));
			start = end;
			//Far future
			groups.Add(CreateGroup(start, DateTime.MaxValue, sortDirection, DateGroupType.BeyondNextMonth));

			//This week
			start = today.Date;
			end = start.AddDays(1);
			groups.Add(CreateGroup(start, new(end.Ticks - 1), sortDirection, DateGroupType.Today));

			//Last week - The next week are one by one till you reach this week
			end = start;
			start = end.AddDays(-1);
			groups.Add(CreateGroup(start, new(end.Ticks - 1), sortDirection, DateGroupType.Yesterday));
			end = start;

			//One by one till the last week begins
			while (end > startOfWeek)
			{
				start = end.AddDays(-1);
				groups.Add(CreateGroup(start, new(end.Ticks - 1), sortDirection, DateGroupType.DayOfWeek));
				end = start;
			}

			//Past 3 weeks
			end = start;
			start = startOfWeek;
			type = DateGroupType.OneWeekAgo;
			for (int i = 0; i < 3; i++)
			{
				start = FirstDayOfWeek(start.AddDays(-7));
				groups.Add(CreateGroup(start, new(end.Ticks - 1), sortDirection, type++));
				end = start;
			}

			//Past weeks
			if (start > startOfMonth)
			{
				end = start;
				start = startOfMonth;
				groups.Add(CreateGroup(startOfMonth, new(end.Ticks - 1), sortDirection, DateGroupType.EarlierThisMonth));
			}
			end = start;
			start = startOfMonth.AddMonths(-1);
			groups.Add(CreateGroup(start, new(end.Ticks - 1), sortDirection, DateGroupType.LastMonth));
			end = start;
			groups.Add(CreateGroup(DateTime.MinValue, new(end.Ticks - 1), sortDirection, DateGroupType.Older));

			// Buckets were added out of order, so they are sorted here; the comparer and
			// sortDirection decide the final order.
			groups.Sort(comparer);
			this.comparer = comparer;
		}

		private int IndexOf(TEntity item)
		{
			var index = groups.BinarySearch(item, comparer);
			if (index < 0)
			{
				// Not an exact match: ~index is the insertion point, so minus one picks the last
				// group that sorts before the item.
				return ~index - 1;
			}

			return index;
		}

		/// <summary>
		/// Returns the group of the item
		/// </summary>
		public TGroup Get(TEntity item)
		{
			// Fast path: when the item falls into the group right after the previous one, the
			// binary search is skipped.
			if (lastIndex < groups.Count - 1)
			{
				if (((TGroup)groups[lastIndex + 1]).Contains(item))
				{
					lastIndex++;
					return (TGroup)groups[lastIndex];
				}
			}
			lastIndex = IndexOf(item);
			return (TGroup)groups[lastIndex];
		}

		private static DateTime FirstDayOfWeek(DateTime dt)
		{
			var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			// The DayOfWeek difference is wrapped into 0..6; with Monday first, a Sunday gives -1,
			// becomes 6, and steps back six days to Monday.
			var diff = dt.DayOfWeek - culture.DateTimeFormat.FirstDayOfWeek;
			if (diff < 0)
				diff += 7;
			return dt.AddDays(-diff).Date;
		}
	}
}
