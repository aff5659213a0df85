/*
 * Holds one occurrence's piece within a single day, plus a layout rectangle and
 * viewport-visibility flag that stay settable after construction.
 */
using OfficeSuite.Organizer.Common;
using System;
using System.Windows;

namespace OfficeSuite.Organizer.Controls.ScheduleView;

class DayViewOccurrenceSegment : OccurrenceSegment
{
    public DayViewOccurrenceSegment(DateTimeSpan timeOnlySpan, Occurrence occurrence, DateTimeSpan arrangeTimeSpan)
        : base(timeOnlySpan, occurrence)
    {
        // The day is the date of the span's start, so a span running past midnight still counts
        // under its starting day.
        this.Day = timeOnlySpan.Start.Date;
        this.ArrangeTimeSpan = arrangeTimeSpan;
    }

    public Rect ArrangeRect { get; set; }
    public DateTime Day { get; }

    public DateTimeSpan ArrangeTimeSpan { get; }
    public bool IsVisibleInViewport { get; set; }
}
