/*
 * Merges a bool flag and an int index into a single bool for a multi-binding.
 */
using MiraLor.Utils.ValueConverters;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PDFCommon.Converters
{
    public class BoolAndIndexToBoolConverter : BaseMultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            // Exactly two values are needed and neither may be unset; otherwise Binding.DoNothing
            // keeps the current target value.
            if (values.Length == 2
                && values[0] != DependencyProperty.UnsetValue
                && values[1] != DependencyProperty.UnsetValue)
            {
                var falg = (bool)values[0];
                var index = (int)values[1];


                // E.g. flag true with index -1 gives false; index 0 gives true.
                return falg && index >= 0 ? true : false;
            }

            return Binding.DoNothing;
        }
    }
}
