/*
 * Decides whether a filter choice shows as checked by comparing the MessageFilter passed as
 * parameter with the bound value, which is either a MessageFilter or a FilterOptions.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using GalreRex.Mail.Core;
using GalreRex.Mail.Core.Enums;
using GalreRex.Mail.Wpf.Enums;

namespace GalreRex.Mail.Wpf.Converters
{
    public class MessagesFilterIsCheckedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must be a MessageFilter; this direct cast throws for anything else,
            // including null.
            var param = (MessageFilter) parameter;
            if (value is MessageFilter)
            {
                return param == (MessageFilter) value;
            }
            // A value that is neither MessageFilter nor FilterOptions throws here; null passes the
            // cast and returns false.
            var filterOptions = (FilterOptions) value;
            if (filterOptions == null)
            {
                return false;
            }
            // No columns means no filter is active, which matches only All.
            if (filterOptions.Columns == null && param == MessageFilter.All)
            {
                return true;
            }
            if (filterOptions.Columns == null)
            {
                return false;
            }
            if (filterOptions.Columns.Value.HasFlag(FilterColumns.Flagged) && param == MessageFilter.Flagged)
            {
                return true;
            }
            // Unread is checked when the Seen column flag is set; e.g. Columns = Flagged|Seen
            // checks both Flagged and Unread.
            if (filterOptions.Columns.Value.HasFlag(FilterColumns.Seen) && param == MessageFilter.Unread)
            {
                return true;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter,CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
