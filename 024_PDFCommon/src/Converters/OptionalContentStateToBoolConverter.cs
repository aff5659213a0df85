/*
 * Links an OptionalContentState to a bool in both directions. The converter parameter names the
 * state that a given control stands for.
 */
using MiraLor.Utils.ValueConverters;
using PDF;
using System;
using System.Globalization;
using System.Windows.Data;

namespace PDFCommon.Converters
{
    public class OptionalContentStateToBoolConverter : BaseValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both the value and the parameter must be OptionalContentState values; otherwise the
            // unboxing casts throw.
            var currentStateValue = (OptionalContentState)value;
            var targetState   = (OptionalContentState)parameter;

            return currentStateValue == targetState;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var isEnabled = (bool)value;    

            // Only a true value writes its state back. False returns DoNothing, so clearing the
            // control never changes the source.
            if (isEnabled)
            {
                return (OptionalContentState)parameter;
            }

            return Binding.DoNothing;
        }
    }
}
