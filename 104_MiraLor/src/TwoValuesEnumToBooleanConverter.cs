/*
 * Binds an enum to a boolean such as a check box. Convert compares the value's integer with
 * TrueValue's, and ConvertBack picks TrueValue or FalseValue from the bool, with Inverse flipping
 * both directions.
 */
using QuareFen.Wpf.Converters;
using System;
using System.Globalization;
using System.Windows.Data;

namespace MiraLor
{
    public class TwoValuesEnumToBooleanConverter : BaseValueConverter
    {
        public Enum TrueValue { get; set; }
        public Enum FalseValue { get; set; }
        public bool Inverse { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return false;

            // Both sides are compared as integers, so FalseValue plays no part here and every
            // value other than TrueValue's number reads as false.
            int intValue = (int)System.Convert.ChangeType(value, typeof(int));
            int intTrue = (int)System.Convert.ChangeType(TrueValue, typeof(int));
            
            if (Inverse)
                return !intValue.Equals(intTrue);

            return intValue.Equals(intTrue);
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool boolValue)
            {
                // With Inverse set, false maps to TrueValue.
                if (Inverse ? !boolValue : boolValue)
                {
                    return TrueValue;
                }
                else
                {
                    return FalseValue;
                }
            }
            
            // Input that is not a bool leaves the source unchanged.
            return Binding.DoNothing;
        }
    }
}
