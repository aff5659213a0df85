using System;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    /// <summary>
    /// Represents a row in the time line.
    /// </summary>
    public record struct TimeLineRow(double Offset, TimeSpan Time);
}
