/*
 * Formats a byte count as a whole number with a unit by dividing by 1024 until it drops below
 * 1024. Input that doesn't parse as an int shows the localized NotAvailable text.
 */
using MiraLor.Utils.ValueConverters;
using OfficeSuite.Localization;
using System;
using System.Globalization;
using System.Windows;

namespace PDFCommon.Converters
{
    public class BytesConverter : BaseValueConverter
    {
        /// <summary>   Bytes strings. </summary>
        private string[] bytesStrings = { "B", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!int.TryParse(value?.ToString(), out var bytes))
            {
                return LocalizersRegistry.Localize("NotAvailable");
            }

            var counter = 0;

            // Integer division truncates: 5000 gives 4 with counter 1, so the text is "4 KB".
            while (bytes >= 1024 && counter < this.bytesStrings.Length)
            {
                counter++;
                bytes /= 1024;
            }

            return string.Format("{0} {1}", bytes, this.bytesStrings[counter]);
        }
    }
}
