/*
 * Produces the header text for a calendar's visible range from three bound values: the range, the
 * display mode and a visibility flag. Month mode shows the year of the range start. Quarter and
 * Year modes show a "yyyy - yyyy" span. A hidden header gives an empty string.
 */
using CommonServiceLocator;
using OfficeSuite.Calendar.Controls.Wpf;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using System;
using System.Globalization;
using System.Windows.Data;

namespace OfficeSuite.Calendar.Wpf.Converters;

public class VisibleRangeToStringConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        string result = string.Empty;

        // Exactly three values are required; any other count throws before anything is formatted.
        if (values.Length != 3)
        {
            throw new InvalidOperationException();
        }

        // A value that is not a DateTimeSpan falls back to the default span.
        var visibleRange = values[0] is DateTimeSpan range ? range : default(DateTimeSpan);
        var displayMode = (DisplayMode)values[1];
        bool isVisible = (bool)values[2];

        var localizationService = ServiceLocator.Current.GetInstance<ILocalizationService>();
        var cultureInfo = localizationService.CultureInfo;
        // Start ticks are clamped into the range the culture's calendar supports, so ToString with
        // that calendar does not fail on out-of-range dates.
        var minYear = Math.Min(Math.Max(cultureInfo.DateTimeFormat.Calendar.MinSupportedDateTime.Ticks, visibleRange.Start.Ticks), cultureInfo.Calendar.MaxSupportedDateTime.Ticks);
        var start = new DateTime(minYear);

        if (!isVisible)
        {
            result = string.Empty;
        }
        else if (displayMode == DisplayMode.Day)
        {
            result = string.Format("something");
        }
        else if (displayMode == DisplayMode.Month)
        {
            result = start.ToString("yyyy", cultureInfo) ?? "";
        }
        else if (displayMode == DisplayMode.Quarter || displayMode == DisplayMode.Year)
        {
            // The end is clamped the same way, from the other side, before its year is formatted.
            var maxYear = Math.Max(Math.Min(cultureInfo.DateTimeFormat.Calendar.MaxSupportedDateTime.Ticks, visibleRange.End.Ticks), cultureInfo.Calendar.MinSupportedDateTime.Ticks);
            var end = new DateTime(maxYear);
            result = start.ToString("yyyy", cultureInfo) + " - " + end.ToString("yyyy", cultureInfo);
        }
        // Display modes not matched above keep the initial empty string.
        return result;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
