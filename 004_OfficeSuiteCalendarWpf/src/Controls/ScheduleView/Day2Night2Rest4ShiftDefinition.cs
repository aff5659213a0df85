/*
 * Maps any date to a work shift on an eight-day cycle counted from StartDate: two day shifts from
 * 09:00, two night shifts from 20:00, each lasting eight hours, then four rest days.
 */
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Calendar.Wpf.Controls.ScheduleView
{
    internal class Day2Night2Rest4ShiftDefinition : IWorkShiftDefinition
    {
        public static Day2Night2Rest4ShiftDefinition Default { get; } = new();

        private static WorkShift dayShift = new WorkShift(new TimeOnly(9, 0), TimeSpan.FromHours(8));
        private static WorkShift nightShift = new WorkShift(new TimeOnly(20, 0), TimeSpan.FromHours(8));

        public DateOnly StartDate = new DateOnly(2000, 1, 1);

        public WorkShift GetWorkShift(DateOnly date)
        {
            //8 day pattern repeats
            int index = ((date.DayNumber - StartDate.DayNumber) % 8 + 8) % 8;
            // Index is the date's place in the cycle, kept in 0..7 even before StartDate; for
            // example, 1999-12-31 gives (-1 % 8 + 8) % 8 = 7, a rest day.
            if (index < 4)
            {
                if (index < 2)
                {
                    return dayShift;
                }
                else
                {
                    return nightShift;
                }
            }
            else
            {
                return WorkShift.RestDay;
            }
        }
    }
}
