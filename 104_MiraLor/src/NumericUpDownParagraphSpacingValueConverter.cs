/*
 * Converts paragraph spacing values for a WPF binding, turning the sentinel -1 into a localized
 * auto text or -1m and back, and handing every other value to the UnitConverter base.
 */
using QuareFen;
using QuareFen.Localization.Resources;
using System;
using System.Globalization;
using System.Windows.Data;

namespace MiraLor
{
    public class NumericUpDownParagraphSpacingValueConverter : UnitConverter, IValueConverter
    {
        /// <summary>
        /// Sentinel for automatic spacing, matched with a tolerance through DoubleUtil.AreClose
        /// rather than by exact equality.
        /// </summary>
        private const double AUTO_VALUE = -1;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return base.Convert(value, targetType, parameter, culture);

            double number = System.Convert.ToDouble(value, culture);
            // A value near -1 becomes the auto text or -1m only for string or decimal targets;
            // other target types fall through to the base.
            if (DoubleUtil.AreClose(number, AUTO_VALUE))
            {
                if (targetType == typeof(string))
                    return SharedStrings.paragraphSpacingAuto;
                if (targetType == typeof(decimal))
                    return -1m;
            }

            return base.Convert(value, targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string svalue = value as string;
            // The match is trimmed and case-insensitive, so " AUTO " maps to -1.
            if (svalue != null && string.Equals(svalue.Trim(), SharedStrings.paragraphSpacingAuto, StringComparison.OrdinalIgnoreCase))
                return AUTO_VALUE;

            return base.ConvertBack(value, targetType, parameter, culture);
        }

    }
}
