/*
 * Formats a CloudSpace as localized used-of-total text; any other input leaves the binding target
 * unchanged.
 */
namespace SynchronizerApp.ValueConverters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using MiraLor.Utils.ValueConverters;
    using Synchronizer.Drive;
    using SynchronizerApp.ViewModels;
    using OfficeSuite.Localization;
    using MiraLor;

    public class CloudStorageToStringConverter : BaseValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is CloudSpace cloudStorage)
            {
                string formatKey = "OSS_CloudSpace";

                // Both figures are cast to long and formatted with zero decimals. The localized
                // format receives the used size first and the maximum second.
                string maxSize = ((long)cloudStorage.Maximum).ToKBytesString(0);
                string size = ((long)cloudStorage.Size).ToKBytesString(0);
                return string.Format(
                    LocalizersRegistry.Localize(formatKey),
                    size,
                    maxSize);
            }

            // DoNothing keeps the target's current value rather than clearing it.
            return Binding.DoNothing;
        }
    }
}
