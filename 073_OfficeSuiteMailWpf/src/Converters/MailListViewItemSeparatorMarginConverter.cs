/*
 * Chooses the left margin of a mail list row's separator from the view mode, the item type, the
 * chain position and the threading switch. A zero margin goes to unthreaded thread rows and to
 * last-in-chain messages in Threads mode, and to every message row in Messages mode. All other
 * rows are indented by the number given as the converter parameter.
 */
namespace OfficeSuite.Mail.Wpf.Converters;

using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using OfficeSuite.Mail.Wpf.Controls;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.ViewModels;

internal class MailListViewItemSeparatorMarginConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // Any null or unset input returns a zero margin before the casts below can fail on it.
        if (values.Any(v => !HasValue(v)))
        {
            return new Thickness(0, 0, 0, 0);
        }

        var mode = (ViewMode)values[0];
        var itemType = values[1].GetType();
        var chainPosition = (ChainPosition)values[2];
        var useThreadedItems = (bool)values[3];

        if (mode == ViewMode.Threads
            && ((itemType == typeof(MailThreadListItemViewModel) && !useThreadedItems)
                || (itemType == typeof(MailMessageListItemViewModel) && chainPosition == ChainPosition.Last))
            || (mode == ViewMode.Messages && itemType == typeof(MailMessageListItemViewModel)))
        {
            return new Thickness(0, 0, 0, 0);
        }

        // The parameter must be a numeric string: "48" gives Thickness(48,0,0,0), and anything
        // else makes int.Parse throw.
        return new Thickness(int.Parse((string)parameter), 0, 0, 0);
    }

    private bool HasValue(object value)
    {
        return value != null && value != DependencyProperty.UnsetValue;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
