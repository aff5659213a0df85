using System;

namespace OfficeSuite.Organizer
{
	/// <summary>
	/// Week arithmetic on dates, for the schedule view's panels and the view definitions that drive them.
	/// </summary>
	public static class DateOnlyExtensions
	{
		/// <summary>
		/// The nearest day on or before the date that falls on the first day of the week.
		/// </summary>
		public static DateOnly RoundDateToFirstDayOfWeek(this DateOnly date, DayOfWeek firstDayOfWeek)
		{
			return date.AddDays(-(((int)date.DayOfWeek - (int)firstDayOfWeek + 7) % 7));
		}
	}
}
