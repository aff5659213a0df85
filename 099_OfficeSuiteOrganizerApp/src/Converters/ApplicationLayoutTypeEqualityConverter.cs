/*
 * Tests whether the first bound MainLayoutType has every flag of the second set, and returns a
 * boxed bool for a multi-binding that cannot convert back.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Windows.Data;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Organizer.App.Converters
{
    public class ApplicationLayoutTypeEqualityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Both values must be MainLayoutType; a null values array or an unset value makes this
            // return false.
            var newValues = values?.Take(2)
                .OfType<MainLayoutType>()
                .ToList();
            // Only the first two entries are examined, so a non-layout value in either slot makes
            // the count fall short.
            if (newValues == null || newValues.Count < 2)
                return false;
            var currentLayoutType = newValues[0];
            var layoutTypeOption = newValues[1];

            // HasFlag is true when all bits of the option are set in the current type, so an
            // option of zero matches any layout.
            return currentLayoutType.HasFlag(layoutTypeOption);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new Exception("Can't convert back");
        }
    }
}
