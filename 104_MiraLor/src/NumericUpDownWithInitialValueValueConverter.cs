/*
 * Converts between numbers and the text shown in the up/down box. Text that is not a number passes
 * through unchanged in both directions, so placeholder texts survive.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MiraLor
{
    public class NumericUpDownWithInitialValueValueConverter : UnitConverter, IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value is string str)
            {
                if (Double.TryParse(str, out Double temp))
                {
                    value = temp;
                }
                else
                {
                    return value;
                }
            }

            return base.Convert(value, targetType, parameter, culture);
        }

        public new Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value is string str)
            {
                // Typed text goes through MeasureUnitsManager.Parse, and only the parsed number
                // reaches the base conversion.
                if (MeasureUnitsManager.Parse(str, out Double temp, out var type))
                {
                    value = temp;
                }
                else
                {
                    return value;
                }
            }

            return base.ConvertBack(value, targetType, parameter, culture);
        }
    }
}
