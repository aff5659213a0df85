/*
 * Turns a SettingsCategory value into its enum name for display. Any other value returns
 * Binding.DoNothing, so the target keeps its current value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using OfficeSuite.Organizer.App.ViewModels.ApplicationSettings;

namespace OfficeSuite.Organizer.App.Converters
{
    public class SettingsCategoryConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is SettingsCategory settingsCategory)
                return settingsCategory.ToString();
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Also DoNothing, so edits in the target never write back to the source.
            return Binding.DoNothing;
        }
    }
}
