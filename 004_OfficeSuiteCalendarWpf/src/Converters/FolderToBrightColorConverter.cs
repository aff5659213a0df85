/*
 * Turns a bound folder value into a pale brush by reading its string as a hex color and blending
 * it 70% toward white. A null value gives null, and ConvertBack always throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using OfficeSuite.Calendar.Core.Extensions;
using OfficeSuite.Calendar.Wpf.Enums;
using OfficeSuite.Calendar.Wpf.Extensions;
using OfficeSuite.Calendar.Wpf.Styles;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Windows.Wpf.Converters;

namespace OfficeSuite.Calendar.Wpf.Converters
{
    public class FolderToBrightColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                var folderId = value.ToString();

                // When CalendarColors.HasColor accepts the id, it is read as "#AARRGGBB".
                // Otherwise ToTrueColor reads it as RGBA and boosts it first. Either way
                // ToLighterColor then moves each channel 70% toward 255.
                return new SolidColorBrush(
                    (CalendarColors.HasColor(folderId)
                        ? folderId.ToARGBColor()
                        : folderId.ToTrueColor()).ToLighterColor());
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
