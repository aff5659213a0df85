/*
 * Turns a date group value into the header text shown above that group. A static table, filled on
 * first construction through the localization service, holds each group's text; the day-of-week
 * group skips the table and asks the service's culture for the given date's weekday name instead.
 */
namespace OfficeSuite.Organizer.Wpf.CollectionView.Groups
{
    using System;
    using System.Collections.Generic;
    using CommonServiceLocator;
    using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

    internal class DateGroupToTextProvider
    {
        /// <summary>
        /// Shared by all instances and built only while still null, so later instances reuse the
        /// strings localized by the first one.
        /// </summary>
        private static Dictionary<DateGroupType, string> groupTypeToString;

        /// <summary>
        /// Resolved from the service locator in a field initializer, which runs before the
        /// constructor body, so the table build below can already use it.
        /// </summary>
        private ILocalizationService localization = ServiceLocator.Current.GetInstance<ILocalizationService>();

        public DateGroupToTextProvider()
        {
            if (groupTypeToString == null)
            {
                // Has an entry for every named DateGroupType value, so the indexer below throws
                // KeyNotFoundException only for an undefined cast value; None and DayOfWeek map to
                // empty text.
                groupTypeToString = new Dictionary<DateGroupType, string>
                {
                    { DateGroupType.None, string.Empty },
                    { DateGroupType.BeyondNextMonth, localization.Localize("OSM_MailListView_ReceivedDateGroup_BeyondNextMonthHeaderText") },
                    { DateGroupType.NextMonth, localization.Localize("OSM_MailListView_ReceivedDateGroup_NextMonthHeaderText") },
                    { DateGroupType.LaterThisMonth, localization.Localize("OSM_MailListView_ReceivedDateGroup_LaterThisMonthHeaderText") },
                    { DateGroupType.ThreeWeeksAway, localization.Localize("OSM_MailListView_ReceivedDateGroup_ThreeWeeksAwayHeaderText") },
                    { DateGroupType.TwoWeeksAway, localization.Localize("OSM_MailListView_ReceivedDateGroup_TwoWeeksAwayHeaderText") },
                    { DateGroupType.NextWeek, localization.Localize("OSM_MailListView_ReceivedDateGroup_NextWeekHeaderText") },
                    { DateGroupType.Tomorrow, localization.Localize("OSM_MailListView_ReceivedDateGroup_TomorrowHeaderText") },
                    { DateGroupType.Today, localization.Localize("OSM_MailListView_ReceivedDateGroup_TodayHeaderText") },
                    { DateGroupType.Yesterday, localization.Localize("OSM_MailListView_ReceivedDateGroup_YesterdayHeaderText") },
                    { DateGroupType.DayOfWeek, string.Empty },
                    { DateGroupType.OneWeekAgo, localization.Localize("OSM_MailListView_ReceivedDateGroup_OneWeekAgoHeaderText") },
                    { DateGroupType.TwoWeeksAgo, localization.Localize("OSM_MailListView_ReceivedDateGroup_TwoWeeksAgoHeaderText") },
                    { DateGroupType.ThreeWeeksAgo, localization.Localize("OSM_MailListView_ReceivedDateGroup_ThreeWeeksAgoHeaderText") },
                    { DateGroupType.EarlierThisMonth, localization.Localize("OSM_MailListView_ReceivedDateGroup_FourWeeksAgoHeaderText") },
                    { DateGroupType.LastMonth, localization.Localize("OSM_MailListView_ReceivedDateGroup_LastMonthHeaderText") },
                    { DateGroupType.Older, localization.Localize("OSM_MailListView_ReceivedDateGroup_OlderHeaderText") }
                };
            }
        }

        public string GetGroupHeaderText(DateGroupType dateGroupType, DateTime dateTime)
        {
            // The date is read only for this group; for example, a Wednesday date returns the
            // culture's name for Wednesday, such as "Wednesday" under en-US.
            if (dateGroupType == DateGroupType.DayOfWeek)
            {
                return localization.CultureInfo.DateTimeFormat.GetDayName(dateTime.DayOfWeek);
            }

            return groupTypeToString[dateGroupType];
        }
    }
}
