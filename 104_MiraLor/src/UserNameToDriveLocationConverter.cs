/*
 * Turns a user name into a display location by formatting it into a localized user-location
 * string. A null, empty or non-string value yields the localized root-directory text.
 */
using System;
using System.Globalization;
using QuareFen.Wpf.Converters;

namespace MiraLor
{
    public class UserNameToDriveLocationConverter : BaseValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string nick && !string.IsNullOrEmpty(nick))
            {
                return string.Format(QuareFen.Localization.Resources.SharedStrings.TelreZoUserLocation, nick);
            }
            return QuareFen.Localization.Resources.SharedStrings.RootDirectory;
        }
    }
}
