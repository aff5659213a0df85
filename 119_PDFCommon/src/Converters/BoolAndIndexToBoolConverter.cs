using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using MiraLor.Utils.ValueConverters;

namespace PDFCommon.Converters
{
    /// <summary>
    ///     Multi-value converter for a <see cref="MultiBinding" />.
    ///     Return <see langword="true" /> if the provided bool is true and the int is not negative
    ///     Return <see langword="false" /> if the bool is false or the int is negative
    ///     Return <see cref="Binding.DoNothing" /> if not exactly two values are provided or one of them is unset
    /// </summary>
    public class BoolAndIndexToBoolConverter : BaseMultiValueConverter
    {
        /// <summary>
        /// The bool and int casts throw if a bound value has another type.
        /// </summary>
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length == 2
                && values[0] != DependencyProperty.UnsetValue
                && values[1] != DependencyProperty.UnsetValue)
            {
                var valueBool = (bool)values[0];
                var valueInt = (int)values[1];
                return valueBool && valueInt >= 0;
            }

            return Binding.DoNothing;
        }
    }
}
