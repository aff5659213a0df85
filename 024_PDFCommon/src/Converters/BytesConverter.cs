/*
 * Formats a byte count as a whole number plus a unit from B up to YB, dividing by 1024 for each
 * step. Input that is not an integer shows the localized NotAvailable text.
 */
using MiraLor.Utils.ValueConverters;
using OfficeSuite.Localization;
using System;
using System.Globalization;

namespace PDFCommon.Converters
{
    public class BytesConverter : BaseValueConverter
    {
        private string[] bytesStrings = { "B", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!Int32.TryParse(value?.ToString(), out var size))
            {
                return LocalizersRegistry.Localize("NotAvailable");
            }

            int i = 0;
            // Integer division truncates, so 1536 becomes "1 KB" and 1048576 becomes "1 MB".
            // Negative sizes stay in B.
            for (; size >= 1024 && i < bytesStrings.Length; i++, size /= 1024)
            {
            }

            return $"{size} {bytesStrings[i]}";
        }
    }
}
