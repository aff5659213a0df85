/*
 * Formats a calendar day label: leading zeros are stripped, and on the first or last day of a
 * month the abbreviated month name is appended. Formatting uses the localization service's
 * culture, not the binding's culture.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using CommonServiceLocator;

namespace OfficeSuite.Calendar.Wpf.Converters;

public class TrimLeadingZerosConverter : IMultiValueConverter
{
    private static ILocalizationService localization = ServiceLocator.Current.GetInstance<ILocalizationService>();
    
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // values[0] is the day text and values[1] the date it stands for; any other combination
        // returns null.
        if (values[0] is string && values[1] is DateTime)
        {
            var cultureInfo = localization.CultureInfo;
            // For example, "01" becomes "1"; with a date on the first of the month, the result is
            // "1" plus a space and the month abbreviation.
            string result = values[0].ToString().TrimStart('0');

            var currentDate = (DateTime)values[1];
            string year = currentDate.ToString("yyyy", cultureInfo);
            string month = currentDate.ToString("MM", cultureInfo);
            string day = currentDate.ToString("dd", cultureInfo);

            // Year and month come from the culture's own formatting, so they match the calendar
            // passed to GetDaysInMonth, even for non-Gregorian calendars.
            var daysInCurrentMonth = cultureInfo.DateTimeFormat.Calendar.GetDaysInMonth(int.Parse(year), int.Parse(month));

            if ((int.Parse(day) == 1 || int.Parse(day) == daysInCurrentMonth))
            {
                result += " " + currentDate.ToString("MMM", cultureInfo);
            }

            return result;
        }

        return null;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
