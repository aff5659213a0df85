/*
 * Converter that works only from target to source. Convert always returns Binding.DoNothing, so
 * the source never updates the target. ConvertBack narrows a value down to
 * MailMessageSummaryViewModel instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using GalreRex.Mail.Wpf.ViewModels;

namespace GalreRex.Mail.Wpf.Converters
{
    internal class VirtualListItemToMessageSummaryViewModelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // A collection becomes a HashSet, so duplicates collapse to one and other item
                // types are dropped. An empty or unmatched collection yields an empty set, not
                // DoNothing.
                if (value is IEnumerable)
                {
                    HashSet<MailMessageSummaryViewModel> messages = new HashSet<MailMessageSummaryViewModel>();

                    foreach (object item in value as IEnumerable)
                    {
                        if (item is MailMessageSummaryViewModel message)
                        {
                            messages.Add(message);
                        }
                    }

                    return messages;
                }
                else
                {
                    if (value is MailMessageSummaryViewModel message)
                    {
                        return message;
                    }
                }
            }

            // Null, or a single object that is not a view model, leaves the source unchanged.
            return Binding.DoNothing;
        }
    }
}
