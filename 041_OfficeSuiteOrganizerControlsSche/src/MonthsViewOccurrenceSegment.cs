/*
 * Carries one week's piece of an occurrence on the months grid: its grid position and stacking
 * slot, set by the positioner, plus width, height and offset fields for layout.
 */
using System;
using OfficeSuite.Organizer.Common;
using static QuareFen.Diagnostics.DebugHelper;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    internal class MonthsViewOccurrenceSegment : OccurrenceSegment
    {
        public MonthsViewMode MonthsViewMode { get; }

        public MonthsViewOccurrenceSegment(DateTimeSpan timeSpan, Occurrence occurrence, MonthsViewMode monthsViewMode) : base(timeSpan, occurrence)
        {
            MonthsViewMode = monthsViewMode;
        }

        public double Width { get; set; }

        public double Height { get; set; }

        public double OffsetY { get; set; }

        public int WeekIndex { get; set; }

        public int StartColIndex { get; set; }

        public int EndColIndex { get; set; }

        public int SlotIndex { get; set; }

        public bool IsFirst { get; set; }

        public bool IsLast { get; set; }

        /// <summary>
        /// True only when the whole occurrence is not multi-day, whatever week this segment lies
        /// in.
        /// </summary>
        public bool IsExpanable => !Occurrence.TimeSpan.IsMultiDay;
    }
}
