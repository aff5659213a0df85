/*
 * Maps an ApplicationSettingsCategory to its localized OfficeStrings label for display bindings,
 * in the same way as the account-settings category converter.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Wpf.Core;

namespace OfficeSuite.Organizer.App.Converters
{
    public class ApplicationSettingsCategoryConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ApplicationSettingsCategory category)
            {
                // General, Mail and Calendar are the only mapped members, and any other value
                // throws an ArgumentException that names it.
                return category switch
                {
                    ApplicationSettingsCategory.General => OfficeStrings.OSM_SettingsCategory_General,
                    ApplicationSettingsCategory.Mail => OfficeStrings.OSM_SettingsCategory_Mail,
                    ApplicationSettingsCategory.Calendar => OfficeStrings.OSM_SettingsCategory_Calendar,
                    _ => throw new ArgumentException($"ApplicationSettingsCategory has an invalid value: {category}")
                };
            }

            // Input that is not an ApplicationSettingsCategory, including null, leaves the binding
            // target unchanged.
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Back-conversion returns Binding.DoNothing, so a two-way binding never writes to the
            // source.
            return Binding.DoNothing;
        }
    }
}
