/*
 * Formats a date as its day number and abbreviated month name, placing them into LocalizedFormat
 * as {0} and {1}.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Wpf.Converters.EventDatesConverters
{
    public class DateTimeToMonthNameAndDayConverter : IValueConverter
    {
        /// <summary>
        /// Static, so every instance shares it. Each month number's abbreviation is computed once
        /// with the localization service's culture, and later calls for that month reuse the stored
        /// text.
        /// </summary>
        private static Dictionary<int, string> monthToMonthStringMap = new Dictionary<int, string>();

        /// <summary>
        /// Must be set before Convert runs. For example, with "{0} {1}" the 5th of a month gives
        /// "5" followed by the abbreviation.
        /// </summary>
        public string LocalizedFormat { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                // A null value leaves the target's current value in place.
                return Binding.DoNothing;
            }

            DateTime dateTime = (DateTime)value;

            int month = dateTime.Month;
            if (!monthToMonthStringMap.ContainsKey(month))
            {
                var cultureInfo = CommonServiceLocator.ServiceLocator.Current.GetInstance<OfficeSuite.Organizer.Wpf.ServiceInterfaces.ILocalizationService>().CultureInfo;

                string monthString = dateTime.ToString("MMM", cultureInfo);

                monthToMonthStringMap.Add(month, monthString);
            }

            return string.Format(LocalizedFormat, dateTime.Day, monthToMonthStringMap[month]);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
