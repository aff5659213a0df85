/*
 * Lets one OptionalContentState be bound to several toggles. Convert is true when the bound state
 * equals the state given as parameter; ConvertBack writes that parameter state only when the
 * toggle turns true, and returns Binding.DoNothing otherwise so the source keeps its state.
 */
using System;
using System.Globalization;
using MiraLor.Utils.ValueConverters;
using PDF;

namespace PDFCommon.Converters
{
    public class OptionalContentStateToBoolConverter : BaseValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            OptionalContentState item = (OptionalContentState)value;
            OptionalContentState state = (OptionalContentState)parameter;

            return item == state;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((bool)value)
            {
                return ((OptionalContentState)parameter);
            }
            else
            {
                return System.Windows.Data.Binding.DoNothing;
            }
        }
    }
}
