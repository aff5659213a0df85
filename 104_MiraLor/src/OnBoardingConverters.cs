/*
 * Two WPF binding converters that turn a value into a Visibility. One decides on whether the value
 * is null. The other hands the base converter the result of comparing the binding parameter with
 * the value.
 */
using System;
using System.Windows;
using System.Globalization;

namespace MiraLor
{
    public sealed class NullToVisibilityConverterExtended : Utils.ValueConverters.BaseValueConverter
    {
        public bool HiddenInsteadOfCollapsed { get; set; }
        public bool Inverse { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var decision = value == null;
            if (Inverse)
                decision = !decision;

            var whenFalse = HiddenInsteadOfCollapsed ? Visibility.Hidden : Visibility.Collapsed;
            
            // For example, a null value with Inverse false makes decision true, giving Collapsed
            // (or Hidden), while any non-null value gives Visible.
            return decision ? whenFalse : Visibility.Visible;
        }
    }

    public class EqualityToVisibilityConverter : BooleanToVisibilityConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null parameter compares as false.
            return base.Convert(parameter?.Equals(value) ?? false, targetType, parameter, culture);
        }
    }
}
