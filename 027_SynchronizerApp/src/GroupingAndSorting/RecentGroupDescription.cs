/*
 * Sorts recent-file view models into three localized buckets (today, this week and older) by
 * comparing each item's Accessed time with the current clock. The constructor localizes the three
 * names once and registers them in GroupNames in that order. GroupNameFromItem returns those same
 * string instances, so every file lands in one of the preset groups. Two private helpers test for
 * the same calendar day and the same week.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using OfficeSuite.Localization;
using SynchronizerApp.ViewModels;

namespace SynchronizerApp.GroupingAndSorting
{
    public class RecentGroupDescription : GroupDescription
    {
        private readonly string todayGroupName;
        private readonly string thisWeekGroupName;
        private readonly string olderGroupName;

        /// <summary>
        /// Adding the names in advance makes WPF create all three groups, in this order, before any
        /// item falls into them.
        /// </summary>
        public RecentGroupDescription() : base()
        {
            todayGroupName = LocalizersRegistry.Localize("OSS_TodayRecentFiles");
            thisWeekGroupName = LocalizersRegistry.Localize("OSS_ThisWeekRecentFiles");
            olderGroupName = LocalizersRegistry.Localize("OSS_OlderRecentFiles");

            GroupNames.Add(todayGroupName);
            GroupNames.Add(thisWeekGroupName);
            GroupNames.Add(olderGroupName);
        }

        public override object GroupNameFromItem(object item, int level, System.Globalization.CultureInfo culture)
        {
            if (item is RecentFileViewModel recentFileVM)
            {
                var now = DateTime.Now;
                // Today is tested first because a date that falls today is also in this week and
                // would otherwise be grouped as this week.
                if (AreFallingInSameDay(now, recentFileVM.Accessed))
                {
                    return todayGroupName;
                }

                if (AreFallingInSameWeek(now, recentFileVM.Accessed))
                {
                    return thisWeekGroupName;
                }

                return olderGroupName;
            }

            // Any item that is not a RecentFileViewModel gets null as its group name.
            return null;
        }

        private bool AreFallingInSameDay(DateTime date1, DateTime date2)
        {
            return date1.Year == date2.Year && date1.DayOfYear == date2.DayOfYear;
        }

        /// <summary>
        /// Weeks start on the current culture's first weekday; comparing the start dates of the
        /// weeks keeps week 10 of two different years apart and joins a week spanning New Year.
        /// </summary>
        private bool AreFallingInSameWeek(DateTime date1, DateTime date2)
        {
            // Each date's midnight, minus its offset into the week, gives the first day of that
            // week; equal first days mean the same week.
            var startOfWeek1 = date1.Date.AddDays(-date1.DaysSinceStartOfWeek());
            var startOfWeek2 = date2.Date.AddDays(-date2.DaysSinceStartOfWeek());

            return startOfWeek1 == startOfWeek2;
        }
    }
}
