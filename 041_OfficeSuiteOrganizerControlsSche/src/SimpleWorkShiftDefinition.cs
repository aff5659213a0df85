/*
 * Gives every Monday-to-Friday date the same work shift, built from a start and an end time given
 * in ticks, and every Saturday or Sunday WorkShift.RestDay; Default runs from 08:00 to 17:00.
 */
using System;
using QuareFen;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    public class SimpleWorkShiftDefinition : IWorkShiftDefinition
    {
        public static SimpleWorkShiftDefinition Default { get; } = new SimpleWorkShiftDefinition(new TimeSpan(0, 8, 0, 0).Ticks, new TimeSpan(0, 17, 0, 0).Ticks);
        private WorkShift workDay;

        public SimpleWorkShiftDefinition(long workTimeStartTicks, long workTimeEndTicks)
        {
            // When the end lies before the start, one day of ticks is added so the shift runs past
            // midnight: a start at 22:00 and an end at 06:00 become an end at 30:00 and a duration
            // of 8 hours.
            const long TicksInDay = 864000000000L;
            if (workTimeEndTicks < workTimeStartTicks)
            {
                workTimeEndTicks += TicksInDay;
            }

            workDay = new WorkShift(new TimeOnly(workTimeStartTicks), TimeSpan.FromTicks(workTimeEndTicks - workTimeStartTicks));
        }

        public WorkShift GetWorkShift(DateOnly date)
        {
            if (!IsWorkDay(date))
            {
                return WorkShift.RestDay;
            }

            return workDay;
        }

        /// <summary>
        /// DayOfWeek numbers Sunday 0 and Saturday 6, so the range Monday to Friday is 1 to 5.
        /// </summary>
        bool IsWorkDay(DateOnly date) => (int)date.DayOfWeek >= (int)DayOfWeek.Monday && (int)date.DayOfWeek <= (int)DayOfWeek.Friday;
    }
}
