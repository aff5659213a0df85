/*
 * Turns a sequence of pending item strings into a localized count message. It uses the singular
 * text for exactly one item and the plural text for every other count, zero included.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using QuareFen.Wpf.Converters;
using Synchronizer.Localization.Resources;

namespace SynchronizerApp.ValueConverters;

public class PendingItemsToStringConverter : BaseValueConverter
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is IEnumerable<string> pendingItems)
        {
            string message;
            if (pendingItems.Count() == 1)
            {
                message = string.Format(DriveStrings.OSS_ItemLeftToSync, pendingItems.Count());
            }
            else
            {
                message = string.Format(DriveStrings.OSS_ItemsLeftToSync, pendingItems.Count());
            }

            return message;
        }

        // Non-sequence input yields an empty string rather than Binding.DoNothing, so the bound
        // text is cleared.
        return string.Empty;
    }
}
