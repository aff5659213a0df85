/*
 * Multi-binding converter that yields true when its first two bound values are equal, such as the
 * current sort type and the one a control stands for; converting back throws.
 */
using OfficeSuite.Organizer.Wpf.Enums;
using System;
using System.Windows.Data;

namespace OfficeSuite.Organizer.Wpf.Behaviors
{
    public class MatchSortTypeMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return values[0].Equals(values[1]);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
