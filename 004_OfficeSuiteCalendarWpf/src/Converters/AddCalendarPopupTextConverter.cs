/*
 * Turns a count of enabled calendars into the add-calendar popup text, using a singular string for
 * exactly one and a formatted plural string for any other count.
 */
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using System;
using System.Globalization;
using System.Windows.Data;

namespace OfficeSuite.Calendar.Wpf.Converters;

internal class AddCalendarPopupTextConverter : IValueConverter
{
    public ILocalizationService? Localization { get; set; }

    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Text is produced only when Localization has been set and the bound value is an int; for
        // example, 3 gives the plural text with 3 inserted, and 0 also takes the plural branch.
        if (Localization != null && value is int numEnabled)
        {
            return numEnabled == 1 ? OfficeStrings.OSM_AddSingleCalendarPopupText :
                string.Format(OfficeStrings.OSM_AddCalendarPopupText, numEnabled);
        }

        return Binding.DoNothing;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return Binding.DoNothing;
    }
}
