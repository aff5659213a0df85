/*
 * Tells a multi-binding whether a date falls within any of a set of recurrence accessors; the
 * accessors are bound first and the date second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using OfficeSuite.Organizer.Wpf.Converters;


namespace OfficeSuite.Calendar.Wpf.Converters
{
    internal class DateInAppointmentsToBooleanConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            IEnumerable<IRecurrenceAccessor> accessors = values[0] as IEnumerable<IRecurrenceAccessor>;
            DateTime date = (DateTime)values[1];

            // Any stops at the first accessor that contains the date; a first value that is not
            // such a sequence yields null instead of a boolean.
            return accessors?.Any(a => a.ContainsDate(date));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
