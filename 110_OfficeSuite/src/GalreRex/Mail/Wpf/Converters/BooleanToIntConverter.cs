using System;
using System.Windows.Data;

namespace GalreRex.Mail.Wpf.Converters
{
    /// <summary>
    /// A converter that can take a string in format "condition1value,condition2" and tryies to convert boolean to one of the contition values.
    /// For example use BooleanToIntConverter with ConverterParameter="1,0" then convert boolean True to int value 1 or boolean false to int value 0.
    /// </summary>
    public class BooleanToIntConverter : IValueConverter
    {
        /// <summary>
        /// A non-bool value or a missing parameter yields null. With ConverterParameter "1,0", true
        /// gives 1 and false gives 0.
        /// </summary>
        public virtual object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string input = parameter as string;
            if (!(value is bool))
            {
                return null;
            }
            bool fromValue = (bool)value;
            
            if (input == null)
            {
                return null;
            }

            // The parameter must hold at least two comma-separated integers. int.Parse throws on
            // anything else, and entries after the second are ignored.
            string[] values = input.Split(',');

            int first = int.Parse(values[0]);
            int second = int.Parse(values[1]);

            return fromValue ? first : second;
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string input = parameter as string;
            if (input == null)
            {
                return null;
            }

            // The parameter is parsed before the value's type is checked, so a malformed parameter
            // throws even when the value is not an int.
            string[] values = input.Split(',');

            int first = int.Parse(values[0]);
            int second = int.Parse(values[1]);

            if (!(value is int))
            {
                return null;
            }

            // The first value is checked first, so with "1,1" an input of 1 always maps back to
            // true. An int matching neither value yields null.
            if ((int)value == first)
            {
                return true;
            }
            else if ((int)value == second)
            {
                return false;
            }
            else
            {
                return null;
            }
        }
    }
}
