using System;
using System.ComponentModel;
using System.Globalization;
using OfficeSuite.Localization;
using SynchronizerApp.ViewModels;

namespace SynchronizerApp.GroupingAndSorting
{
    /// <summary>
    /// Groups recent files into today, this week and older; the names are localized once and also
    /// fixed as GroupNames in that order.
    /// </summary>
    public class RecentGroupDescription : GroupDescription
    {
        private readonly string todayGroupName;
        private readonly string thisWeekGroupName;
        private readonly string olderGroupName;

        public RecentGroupDescription() : base()
        {
            todayGroupName = LocalizersRegistry.Localize("OSS_TodayRecentFiles");
            thisWeekGroupName = LocalizersRegistry.Localize("OSS_ThisWeekRecentFiles");
            olderGroupName = LocalizersRegistry.Localize("OSS_OlderRecentFiles");

            GroupNames.Add(todayGroupName);
            GroupNames.Add(thisWeekGroupName);
            GroupNames.Add(olderGroupName);
        }

        /// <summary>
        /// Times are compared against local DateTime.Now at grouping time, so groups only move when
        /// the view regroups. Non-recent items get no group (null).
        /// </summary>
        public override object GroupNameFromItem(object item, int level, System.Globalization.CultureInfo culture)
        {
            if (item is RecentFileViewModel recentFileVM)
            {
                var now = DateTime.Now;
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

            return null;
        }

        private bool AreFallingInSameDay(DateTime date1, DateTime date2)
        {
            // Same year and day of year; e.g. 5 March 2024 and 5 March 2023 differ by year, so
            // they are not grouped as today.
            return date1.Year == date2.Year && date1.DayOfYear == date2.DayOfYear;
        }

        /// <summary>
        /// Week numbers follow the current culture's week rule and first weekday; requiring the
        /// same year keeps week 10 of two different years apart.
        /// </summary>
        private bool AreFallingInSameWeek(DateTime date1, DateTime date2)
        {
            var cultureInfo = DateTimeFormatInfo.CurrentInfo;
            var weekOfCurrentMonth1 =
                cultureInfo.Calendar.GetWeekOfYear(date1, cultureInfo.CalendarWeekRule, cultureInfo.FirstDayOfWeek);
            var weekOfCurrentMonth2 =
                cultureInfo.Calendar.GetWeekOfYear(date2, cultureInfo.CalendarWeekRule, cultureInfo.FirstDayOfWeek);

            return date1.Year == date2.Year && weekOfCurrentMonth1 == weekOfCurrentMonth2;
        }
    }
}
