/*
 * Maps any date to a work shift on an eight-day cycle counted from StartDate: two night shifts
 * from 20:00, two day shifts from 09:00, each lasting eight hours, then four rest days.
 */
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Calendar.Wpf.Controls.ScheduleView
{
    internal class Night2Day2Rest4ShiftDefinition : IWorkShiftDefinition
    {
        public static Night2Day2Rest4ShiftDefinition Default { get; } = new();

        private static WorkShift dayShift = new WorkShift(new TimeOnly(9, 0), TimeSpan.FromHours(8));
        private static WorkShift nightShift = new WorkShift(new TimeOnly(20, 0), TimeSpan.FromHours(8));

        public DateOnly StartDate = new DateOnly(2000, 1, 1);

        public WorkShift GetWorkShift(DateOnly date)
        {
            //8 day pattern repeats
            int index = ((date.DayNumber - StartDate.DayNumber) % 8 + 8) % 8;
            // Index is the date's place in the cycle, kept in 0..7 for dates before StartDate too;
            // for example, 2000-01-03 gives index 2, a day shift.
            if (index < 4)
            {
                if (index < 2)
                {
                    return nightShift;
                }
                else
                {
                    return dayShift;
                }
            }
            else
            {
                return WorkShift.RestDay;
            }
        }
    }
}
