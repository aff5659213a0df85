/*
 * An immutable time span whose IsWithin treats both Start and End as inclusive, so a point equal
 * to either bound counts.
 */
using System;

namespace OfficeSuite.Organizer.Wpf.CollectionView.Groups
{
	[System.Diagnostics.DebuggerDisplay("{" + nameof(Start) + "} - {" + nameof(End) + "}")]
	public class TimeRange
	{
		public DateTime Start { get; }
		public DateTime End { get; }

		public TimeRange(DateTime start, DateTime end)
		{
			Start = start;
			End = end;
		}

		public bool IsWithin(DateTime time)
		{
			return Start <= time && End >= time;
		}
	}
}
