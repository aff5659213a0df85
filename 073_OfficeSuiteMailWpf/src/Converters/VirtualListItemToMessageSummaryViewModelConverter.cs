/*
 * Used one way from target to source: Convert always returns Binding.DoNothing. ConvertBack turns
 * a collection into a HashSet of the MailMessageSummaryViewModel items it contains, or passes a
 * single such view model through. Any other value also gives Binding.DoNothing.
 */
using OfficeSuite.Mail.Wpf.ViewModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace OfficeSuite.Mail.Wpf.Converters;

public class VirtualListItemToMessageSummaryViewModelConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return Binding.DoNothing;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value != null)
        {
            // A string is also IEnumerable, so it takes this branch and yields an empty set.
            if (value is IEnumerable items)
            {
                // The set drops duplicates and does not keep selection order; items of other types
                // are skipped.
                var selectedItems = new HashSet<MailMessageSummaryViewModel>();
                foreach (var item in value as IEnumerable)
                {
                    if (item is MailMessageSummaryViewModel messageViewModel)
                    {
                        selectedItems.Add(messageViewModel);
                    }
                }
                return selectedItems;
            }
            else
            {
                if (value is MailMessageSummaryViewModel messageViewModel)
                {
                    return messageViewModel;
                }
            }
        }

        // Null or any other type leaves the source unchanged.
        return Binding.DoNothing;
    }
}
