/*
 * Day-boundary helpers for DateTime and DateOnly.
 */
using System;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
	public static class DateTimeExtensions
	{
		public static DateTime StartOfDay(this DateTime dateTime)
		{
			return dateTime.Date;
		}

		/// <summary>
		/// Returns midnight at the start of the next day. On the last representable day, the result
		/// is clamped to DateTime.MaxValue.
		/// </summary>
		public static DateTime EndOfDay(this DateTime dateTime)
		{
			long endTicks = (dateTime.Date.Ticks + TimeSpan.TicksPerDay);
			return new DateTime(Math.Min(endTicks, DateTime.MaxValue.Ticks));
		}

		private static readonly int[] DaysInMonth =
		[
			31,
			28,
			31,
			30,
			31,
			30,
			31,
			31,
			30,
			31,
			30,
			31
		];
		
		/// <summary>
		/// Feb 29 in a leap year counts as a last day, and so does Feb 28 in other years; the month
		/// table is indexed by Month - 1.
		/// </summary>
		public static bool IsFirstOrLastDayOfMonth(this DateOnly date)
		{
			bool result = date.Day == 1;

			if (!result)
			{
				var daysInMonth = DaysInMonth[date.Month - 1];
				
				// Leap year
				if (date.Month == 2
					&& DateTime.IsLeapYear(date.Year))
				{
					daysInMonth++;
				}
				
				result = date.Day == daysInMonth;
			}

			return result;
		}
	}
}
