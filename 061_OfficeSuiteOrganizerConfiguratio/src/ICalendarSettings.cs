/*
 * Declares the calendar settings group: the first day of the week, the week-numbering rule,
 * working-hours bounds and the default event length, each with an attribute default.
 */
using QuareFen.Configuration.LocalStorageSettings;
using System.ComponentModel;
using System.Globalization;

namespace OfficeSuite.Organizer.Configuration
{
  [GenerateSettingsRepositoryExtensionMethods("ICalendarSettings")]
  public interface ICalendarSettings : ISettings
  {
    [DefaultValue(-1)]
    int FirstDayOfWeek { get; set; }

    /// <summary>
    /// At 100 ns per tick, as TimeSpan counts them, this is 8 hours, and the end default below is
    /// 17 hours.
    /// </summary>
    [DefaultValue(288000000000L)]
    long WorkTimeStartTicks { get; set; }

    [DefaultValue(612000000000L)]
    long WorkTimeEndTicks { get; set; }

    [DefaultValue(CalendarWeekRule.FirstDay)]
    CalendarWeekRule FirstWeekOfYear { get; set; }

    [DefaultValue(18000000000L)]
    long DefaultEventDurationTicks { get; set; }
  }
}
