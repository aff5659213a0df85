/*
 * Value type for a single calendar day, stored as the span from its midnight to the next.
 */
using System;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
	public struct Day : IEquatable<Day>
	{
		internal Day(DateTime date)
		{
			TimeSpan = new Common.DateTimeSpan(date.StartOfDay(), date.EndOfDay());
		}

		public Common.DateTimeSpan TimeSpan { get; }

		/// <summary>
		/// Day of DateTime.MinValue, used as an empty value; it is not null.
		/// </summary>
		public static Day Null => new Day(DateTime.MinValue);

		public bool Contains(DateTime date)
		{
			return TimeSpan.ContainsStart(date);
		}

		public override bool Equals(object obj)
		{
			if (obj is Day otherDay)
			{
				return Equals(otherDay);
			}

			return false;
		}

		/// <summary>
		/// Equality and hashing depend only on TimeSpan, so two Days built from any times on the
		/// same date are equal.
		/// </summary>
		public bool Equals(Day other)
		{
			return TimeSpan.Equals(other.TimeSpan);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				return (-144811115 * -1521134295) + TimeSpan.GetHashCode();
			}
		}

		public static bool operator ==(Day left, Day right)
		{
			return left.Equals(right);
		}

		public static bool operator !=(Day left, Day right)
		{
			return !(left == right);
		}
	}
}
