/*
 * Supplies one highlight span per week row, taken from the time service in row order. The week
 * count is read through the delegate on every call, so the result follows the current grid, and a
 * count of 0 gives an empty list.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    internal class MonthsViewHighlightTargetsProvider : IHighlightTargetsProvider
    {
        private readonly IMonthsViewTimeService monthsViewTimeService;
        private readonly Func<int> weeksCountProvider;

        public MonthsViewHighlightTargetsProvider(IMonthsViewTimeService monthsViewTimeService, Func<int> weeksCountProvider)
        {
            this.monthsViewTimeService = monthsViewTimeService;
            this.weeksCountProvider = weeksCountProvider;
        }

        public IReadOnlyList<DateTimeSpan> GetTargets()
        {
            int weeksCount = weeksCountProvider();
            List<DateTimeSpan> monthWeeks = new List<DateTimeSpan>(weeksCount);
            for (int i = 0; i < weeksCount; i++)
            {
                monthWeeks.Add(monthsViewTimeService.GetRowTimeSpan(i));
            }
            return monthWeeks;
        }
    }
}
