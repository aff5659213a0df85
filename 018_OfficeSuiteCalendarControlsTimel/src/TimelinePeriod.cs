namespace OfficeSuite.Calendar.Controls.Timeline;

using System;

/// <summary>
/// One free/busy period of an account on the timeline.
/// </summary>
public class TimelinePeriod : DateTimePeriod
{
    public TimelinePeriod(DateTime start, DateTime end, TimelinePeriodType periodType) : base(start, end)
    {
        PeriodType = periodType;
    }

    public TimelinePeriodType PeriodType { get; }
}
