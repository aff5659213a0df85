/*
 * Formats the bound value into the localized text for Key. For example, if the text for Key is
 * "{0} files", a value of 3 yields "3 files". A null value or a null Key returns the value
 * unchanged.
 */
using System;
using System.Globalization;

namespace MiraLor
{
    public class StringToLocalizeStringAdvancedConverter : Utils.ValueConverters.BaseValueConverter
    {
        public string Key { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && Key != null)
            {
                return string.Format(OfficeSuite.Localization.LocalizersRegistry.Localize(Key), value);
            }

            return value;           
        }
    }
}
