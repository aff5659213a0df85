using System;
using System.ComponentModel;
using System.Globalization;

namespace OfficeSuite.Organizer.Configuration
{
    public interface IOldCalendarSettings : INotifyPropertyChanged
    {
        [DefaultValue(CalendarWeekRule.FirstDay)]
        public CalendarWeekRule FirstWeekOfYear { get; set; }

        /// <summary>
        /// Time of day in TimeSpan ticks; the 8 h default is 288,000,000,000 ticks.
        /// </summary>
        [DefaultValue(8 * TimeSpan.TicksPerHour)]
        public long WorkTimeStartTicks { get; set; }

        /// <summary>
        /// The 17 h default is 612,000,000,000 ticks.
        /// </summary>
        [DefaultValue(17 * TimeSpan.TicksPerHour)]
        public long WorkTimeEndTicks { get; set; }

        /// <summary>
        /// A length in ticks; 30 minutes is 18,000,000,000.
        /// </summary>
        [DefaultValue(30 * TimeSpan.TicksPerMinute)]
        public long DefaultEventDurationTicks { get; set; }

        /// <summary>
        ///  Gets or sets the first day in week.
        /// </summary>
        /// <value>An integer value that represents the first day of the week in the current culture's calendar.</value>
        [DefaultValue(-1)]
        public int FirstDayOfWeek { get; set; }
    }
}
