/*
 * Describes a yearly recurrence as a monthly rule plus a month. It turns the rule into localized
 * text for either a day of the month or an nth or last weekday of that month.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using OfficeSuite.Calendar.Wpf.Enums;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Calendar.Wpf.ViewModels.Appointments
{
	public class YearlyRecurrence : MonthlyRecurrence, IEquatable<YearlyRecurrence>
	{
		private readonly List<string> monthNames;

		public YearlyRecurrence(ILocalizationService localization, List<string> dayOfWeekNames,
			List<string> monthNames) : base(localization, dayOfWeekNames)
		{
			this.monthNames = monthNames;
		}

		public int Month { get; set; }

		public override string DisplayText
		{
			get
			{
				var month = string.Empty;
				if (monthNames != null)
				{
					// Month is 1-based: Month 3 reads monthNames[2], and a value outside 1 to the
					// list's count makes the indexer throw. Without month names, the text uses an
					// empty month.
					month = monthNames[Month - 1];
				}
				
				if (RecurrenceType == MonthlyRecurrenceType.DayOfMonth)
				{
					return string.Format(OfficeStrings.OSM_CalendarDayOfMonthYearlyRecurrence,
						DayOfMonth, month);
				}

				var day = dayOfWeekNames[(int) DayOfWeek];

				string displayFormat;

				// NumberOfWeek 1 to 4 picks the matching ordinal format, and any other value
				// throws SwitchExpressionException. No value at all means the last weekday of the
				// month.
				if (NumberOfWeek.HasValue)
				{
					displayFormat = NumberOfWeek.Value switch
					{
						1 => string.Format(OfficeStrings.OSM_CalendarDayOfWeek1YearlyRecurrence,
							1, day, month),
						2 => string.Format(OfficeStrings.OSM_CalendarDayOfWeek2YearlyRecurrence,
							2, day, month),
						3 => string.Format(OfficeStrings.OSM_CalendarDayOfWeek3YearlyRecurrence,
							3, day, month),
						4 => string.Format(OfficeStrings.OSM_CalendarDayOfWeek4YearlyRecurrence,
							4, day, month),
						_ => throw new SwitchExpressionException(NumberOfWeek.Value),
					};
					return displayFormat;
				}

				displayFormat = string.Format(OfficeStrings.OSM_CalendarDayOfWeekLastYearlyRecurrence,
					day, month);

				return displayFormat;
			}
		}

		public bool Equals(YearlyRecurrence other)
		{
			// Equal when the monthly parts match and the months are the same.
			return other != null &&
				   base.Equals(other) &&
				   other.Month == Month;
		}
	}
}
