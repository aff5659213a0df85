using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.DataVirtualization.Groups;
using ULongRange = OfficeSuite.Mail.Wpf.CollectionView.Groups.ULongRange;

namespace OfficeSuite.Organizer.Wpf.DataVirtualization
{
    /// <summary>
    /// Groups the items by the value of one sort property. Each group has one header row (level 0,
    /// expanded at first) whose keys sort it just above the group's first item; the same row is
    /// returned for every item of the group.
    /// </summary>
    public abstract class GroupLookup : IGroupLookup
    {
        private readonly Dictionary<object, VirtualItem> groups = new Dictionary<object, VirtualItem>();
        private readonly Sort sort;
        private readonly SortPropertyType type;
        private readonly int index;

        protected GroupLookup(Sort sort, SortPropertyType type)
        {
            this.sort = sort;
            this.type = type;
            index = Array.FindIndex(sort.SortProperties, x => x.Type == type);
            Direction = sort.SortProperties[index].SortDirection;
        }

        protected SortDirection Direction { get; }

        /// <summary>
        /// The key of the group that the value falls in.
        /// </summary>
        protected abstract object GetKey(IComparable value);

        /// <summary>
        /// The value that the header row holds for the grouped property: the first value of the
        /// group in the sort direction, of the same type as the items' values.
        /// </summary>
        protected abstract IComparable GetFirstValue(object key, IComparable value);

        protected abstract object CreateData(object key, IComparable value);

        public VirtualItem FindGroup(VirtualItem virtualItem)
        {
            var value = virtualItem.PrimaryKeys[index];
            var key = GetKey(value);
            if (!groups.TryGetValue(key, out var group))
            {
                group = new VirtualItem(0, null, GroupItemFactory.Create(sort.SortProperties, type, GetFirstValue(key, value)), null, true)
                {
                    Data = CreateData(key, value)
                };
                groups.Add(key, group);
            }

            return group;
        }

        public bool Contains(VirtualItem group, VirtualItem item)
        {
            return groups.TryGetValue(GetKey(item.PrimaryKeys[index]), out var itemGroup) && itemGroup == group;
        }
    }

    /// <summary>
    /// Groups dates into the days, weeks and months around today (local time). With
    /// todayTakesFuture, as in a mail list, there are no future groups: later dates fall in Today.
    /// </summary>
    public sealed class DateGroupLookup : GroupLookup
    {
        private readonly List<(DateTime Start, DateTime End, DateGroupType Type)> ranges = new List<(DateTime, DateTime, DateGroupType)>();

        public DateGroupLookup(DateTime today, Sort sort, SortPropertyType type, IComparer<VirtualItem> comparer, bool todayTakesFuture)
            : base(sort, type)
        {
            today = today.Date;
            var startOfWeek = FirstDayOfWeek(today);
            var startOfMonth = new DateTime(today.Year, today.Month, 1);

            if (!todayTakesFuture)
            {
                var nextWeek = startOfWeek.AddDays(7);
                var startOfNextMonth = startOfMonth.AddMonths(1);
                var start = today.AddDays(1);
                var end = start.AddDays(1);
                Add(start, end, DateGroupType.Tomorrow);
                start = end;

                // The rest of this week, a day a group.
                while (end < nextWeek)
                {
                    end = end.AddDays(1);
                    Add(start, end, DateGroupType.DayOfWeek);
                    start = end;
                }

                var weekType = DateGroupType.NextWeek;
                for (int i = 0; i < 3; i++)
                {
                    end = FirstDayOfWeek(end.AddDays(7));
                    Add(start, end, weekType--);
                    start = end;
                }

                if (end < startOfNextMonth)
                {
                    end = startOfNextMonth;
                    Add(start, end, DateGroupType.LaterThisMonth);
                    start = startOfNextMonth;
                }

                end = startOfNextMonth.AddMonths(1);
                Add(start, end, DateGroupType.NextMonth);
                ranges.Add((end, DateTime.MaxValue, DateGroupType.BeyondNextMonth));
            }

            ranges.Add((today, todayTakesFuture ? DateTime.MaxValue : new DateTime(today.AddDays(1).Ticks - 1), DateGroupType.Today));

            // Yesterday, then the days back to the start of this week, a day a group.
            var last = today;
            var first = today.AddDays(-1);
            Add(first, last, DateGroupType.Yesterday);
            while (first > startOfWeek)
            {
                last = first;
                first = first.AddDays(-1);
                Add(first, last, DateGroupType.DayOfWeek);
            }

            // The three weeks before.
            last = first < startOfWeek ? first : startOfWeek;
            first = startOfWeek;
            var weeksAgo = DateGroupType.OneWeekAgo;
            for (int i = 0; i < 3; i++)
            {
                first = FirstDayOfWeek(first.AddDays(-7));
                Add(first, last, weeksAgo++);
                last = first;
            }

            if (first > startOfMonth)
            {
                Add(startOfMonth, first, DateGroupType.EarlierThisMonth);
                first = startOfMonth;
            }

            last = first;
            first = startOfMonth.AddMonths(-1);
            Add(first, last, DateGroupType.LastMonth);
            ranges.Add((DateTime.MinValue, new DateTime(first.Ticks - 1), DateGroupType.Older));
        }

        /// <summary>
        /// A group from start up to one tick before end.
        /// </summary>
        private void Add(DateTime start, DateTime end, DateGroupType type)
        {
            ranges.Add((start, new DateTime(end.Ticks - 1), type));
        }

        protected override object GetKey(IComparable value)
        {
            var date = (DateTime)value;
            if (date.Kind == DateTimeKind.Utc && date != DateTime.MinValue && date != DateTime.MaxValue)
            {
                date = date.ToLocalTime();
            }

            return ranges.FindIndex(x => x.Start <= date && date <= x.End);
        }

        protected override IComparable GetFirstValue(object key, IComparable value)
        {
            var range = ranges[(int)key];
            var first = Direction == SortDirection.Descending ? range.End : range.Start;
            if (((DateTime)value).Kind == DateTimeKind.Utc && first != DateTime.MinValue && first != DateTime.MaxValue)
            {
                first = DateTime.SpecifyKind(first, DateTimeKind.Local).ToUniversalTime();
            }

            return first;
        }

        protected override object CreateData(object key, IComparable value)
        {
            var range = ranges[(int)key];
            return new DateGroup(range.Type, range.Start);
        }

        private static DateTime FirstDayOfWeek(DateTime date)
        {
            var diff = (7 + (date.DayOfWeek - CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek)) % 7;
            return date.AddDays(-diff).Date;
        }
    }

    /// <summary>
    /// Groups sizes in bytes into seven bands, from Tiny (up to 10 KB) to Enormous (over 25 MB).
    /// </summary>
    public sealed class SizeGroupLookup : GroupLookup
    {
        private const ulong kbByte = 1024;
        private const ulong mbByte = 1024 * 1024;
        private static readonly ulong[] bounds = { 10 * kbByte, 25 * kbByte, mbByte, 5 * mbByte, 10 * mbByte, 25 * mbByte };
        private static readonly SizeRange[] sizeRanges = CreateRanges().ToArray();

        public SizeGroupLookup(Sort sort, SortPropertyType type, IComparer<VirtualItem> comparer)
            : base(sort, type)
        {
        }

        public static IEnumerable<SizeRange> CreateRanges()
        {
            var type = SizeGroupType.Tiny;
            for (int i = 0; i <= bounds.Length; i++)
            {
                var start = i == 0 ? 0 : bounds[i - 1] + 1;
                var end = i == bounds.Length ? ulong.MaxValue : bounds[i];
                yield return new SizeRange(type++, new ULongRange(start, end));
            }
        }

        protected override object GetKey(IComparable value)
        {
            var size = Convert.ToUInt64(value);
            return sizeRanges.First(x => x.Range.IsWithin(size)).Type;
        }

        protected override IComparable GetFirstValue(object key, IComparable value)
        {
            var range = sizeRanges.First(x => x.Type == (SizeGroupType)key).Range;
            return Direction == SortDirection.Descending ? range.End : range.Start;
        }

        protected override object CreateData(object key, IComparable value)
        {
            return new SizeGroup((SizeGroupType)key);
        }
    }

    /// <summary>
    /// A group a text, compared as the sort compares it: ignoring case.
    /// </summary>
    public sealed class StringGroupLookup : GroupLookup
    {
        public StringGroupLookup(Sort sort, SortPropertyType type, IComparer<VirtualItem> comparer)
            : base(sort, type)
        {
        }

        protected override object GetKey(IComparable value) => ((string)value ?? string.Empty).ToUpper(CultureInfo.CurrentCulture);

        protected override IComparable GetFirstValue(object key, IComparable value) => value;

        protected override object CreateData(object key, IComparable value) => new StringGroup((string)value);
    }

    public sealed class BooleanGroupLookup : GroupLookup
    {
        public BooleanGroupLookup(Sort sort, SortPropertyType type, IComparer<VirtualItem> comparer)
            : base(sort, type)
        {
        }

        protected override object GetKey(IComparable value) => (bool)value;

        protected override IComparable GetFirstValue(object key, IComparable value) => value;

        protected override object CreateData(object key, IComparable value) => new BooleanGroup((bool)value);
    }

    /// <summary>
    /// A group a value of the enumeration (the items hold the value or its number).
    /// </summary>
    public sealed class EnumGroupLookup : GroupLookup
    {
        public EnumGroupLookup(Type enumType, Sort sort, SortPropertyType type, IComparer<VirtualItem> comparer)
            : base(sort, type)
        {
        }

        protected override object GetKey(IComparable value) => Convert.ToInt32(value);

        protected override IComparable GetFirstValue(object key, IComparable value) => value;

        protected override object CreateData(object key, IComparable value) => new EnumGroup((int)key);
    }
}
