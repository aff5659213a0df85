using QuareFen.Configuration;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;

namespace OfficeSuite.Organizer.Configuration
{
    public partial interface IOldCalendarSettings : INotifyPropertyChanged   
    {

		/// <summary>
		/// Gets or sets the First Day Of Week.
		/// </summary>
		[DefaultValue(-1)]
		int FirstDayOfWeek { get; set; }

		/// <summary>
		/// Gets or sets the Work Time Start.
		/// </summary>
		[DefaultValue((long)288000000000)]
		long WorkTimeStartTicks { get; set; }

		/// <summary>
		/// Gets or sets the Work Time End.
		/// </summary>
		[DefaultValue((long)612000000000)]
		long WorkTimeEndTicks { get; set; }

		/// <summary>
		/// Gets or sets the First Week Of Year.
		/// </summary>
		[DefaultValue(CalendarWeekRule.FirstDay)]
		CalendarWeekRule FirstWeekOfYear { get; set; }

		/// <summary>
		/// Default duration of a cell selected in week/day view
		/// </summary>
		[DefaultValue((long)18000000000)]
		long DefaultEventDurationTicks { get; set; }

	}
}
