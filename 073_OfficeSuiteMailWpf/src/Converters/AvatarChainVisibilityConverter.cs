/*
 * Combines a view mode, a list item and a threading switch into AvatarChainVisibility flags for a
 * list row. Chain and Avatar are set independently and ORed together, so a row can get neither
 * flag, either one, or both.
 */
namespace OfficeSuite.Mail.Wpf.Converters;

using System;
using System.Globalization;
using System.Windows.Data;
using OfficeSuite.Mail.Wpf.Controls;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.ViewModels;

internal class AvatarChainVisibilityConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        var result = AvatarChainVisibility.None;
        // Values that are null or unset leave the result at None.
        if (values[0] is ViewMode mode && values[1] != null && values[2] is bool useThreadedItems)
        {
            // Exact GetType equality is used, so a subclass of either item view model matches
            // neither branch below.
            var itemType = values[1].GetType();

            // Example: Threads mode with a thread item and threading on gives Chain | Avatar; with
            // threading off it gives Avatar only.
            if (mode == ViewMode.Threads
                && (itemType == typeof(MailMessageListItemViewModel) || (itemType == typeof(MailThreadListItemViewModel) && useThreadedItems)))
            {
                result |= AvatarChainVisibility.Chain;
            }

            if ((mode == ViewMode.Threads && itemType == typeof(MailThreadListItemViewModel))
            || (mode == ViewMode.Messages && itemType == typeof(MailMessageListItemViewModel)))
            {
                result |= AvatarChainVisibility.Avatar;
            }
        }

        return result;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
