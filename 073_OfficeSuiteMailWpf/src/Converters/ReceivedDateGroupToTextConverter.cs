/*
 * Value converter that turns a ReceivedDateGroup into header text. DayOfWeek groups show the
 * weekday name of their UtcDeliveryDate in the localization service's culture. Other types take
 * text from a static map of localized strings. The first instance fills the map and all later
 * instances share it. ConvertBack always throws NotImplementedException.
 */
using OfficeSuite.Mail.Wpf.CollectionView.Groups;
using OfficeSuite.Organizer.Wpf.CollectionView.Groups;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace OfficeSuite.Mail.Wpf.Converters
{
    internal class ReceivedDateGroupToTextConverter : IValueConverter
    {
        /// <summary>
        /// The localization service is resolved from the service locator each time an instance is
        /// created.
        /// </summary>
        private ILocalizationService localization = CommonServiceLocator.ServiceLocator.Current.GetInstance<ILocalizationService>();

        private static Dictionary<DateGroupType, string> groupTypeToString;
        public ReceivedDateGroupToTextConverter()
        {
            // Only the first instance fills the static map. Later instances reuse the strings
            // localized at that moment, even if their own service would return different text.
            if (groupTypeToString == null)
            {
                groupTypeToString = new Dictionary<DateGroupType, string>
                {
                    { DateGroupType.None, string.Empty },
                    { DateGroupType.Today, localization.Localize("OSM_MailListView_ReceivedDateGroup_TodayHeaderText") },
                    { DateGroupType.Yesterday, localization.Localize("OSM_MailListView_ReceivedDateGroup_YesterdayHeaderText") },
                    { DateGroupType.DayOfWeek, string.Empty },
                    { DateGroupType.OneWeekAgo, localization.Localize("OSM_MailListView_ReceivedDateGroup_OneWeekAgoHeaderText") },
                    { DateGroupType.TwoWeeksAgo, localization.Localize("OSM_MailListView_ReceivedDateGroup_TwoWeeksAgoHeaderText") },
                    { DateGroupType.ThreeWeeksAgo, localization.Localize("OSM_MailListView_ReceivedDateGroup_ThreeWeeksAgoHeaderText") },
                    { DateGroupType.EarlierThisMonth, localization.Localize("OSM_MailListView_ReceivedDateGroup_FourWeeksAgoHeaderText") },
                    { DateGroupType.LastMonth, localization.Localize("OSM_MailListView_ReceivedDateGroup_LastMonthHeaderText") },
                    { DateGroupType.Older, localization.Localize("OSM_MailListView_ReceivedDateGroup_OlderHeaderText") },
                };
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Value must be a ReceivedDateGroup; otherwise the as cast gives null and reading Type
            // throws.
            ReceivedDateGroup receivedDateGroup = value as ReceivedDateGroup;

            if (receivedDateGroup.Type == DateGroupType.DayOfWeek)
            {
                // The culture comes from the localization service, not from the culture argument.
                // For example, a Tuesday delivery date gives that culture's name for Tuesday.
                return localization.CultureInfo.DateTimeFormat.GetDayName(receivedDateGroup.UtcDeliveryDate.DayOfWeek);
            }

            // Types without an entry, such as MonthRange and Year, get empty header text.
            string groupText;
            return groupTypeToString.TryGetValue(receivedDateGroup.Type, out groupText) ? groupText : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private class Day
        {
            public DateTime Date { get; }
            public string Key { get; }
        }
    }
}
