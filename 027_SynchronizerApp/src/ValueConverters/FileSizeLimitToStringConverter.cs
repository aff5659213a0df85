/*
 * Formats a byte-count limit using two localized texts set on the converter. Sizes 0 and -1 mean
 * unlimited; any other size is made readable and put into the limited text's placeholder.
 */
using System;
using System.Globalization;
using QuareFen.Wpf.Converters;
using SynchronizerApp.Conversations;

namespace SynchronizerApp.ValueConverters;

public class FileSizeLimitToStringConverter : BaseValueConverter
{
    public string UnlimitedLocalizationText { get; set; }
    
    public string LimitedLocalizationText { get; set; }
    
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The value must be a long and both texts must be set; otherwise the result is an empty
        // string, not a partial message.
        if (value is long size && !string.IsNullOrEmpty(UnlimitedLocalizationText) && !string.IsNullOrEmpty(LimitedLocalizationText))
        {
            string resultMessage;
            if (size == 0 || size == -1)
            {
                resultMessage = UnlimitedLocalizationText;
            }
            else
            {
                string sizeStr = BytesToString.Convert(size, 0);
                // For example, a limited text holding {0} gets the readable size in place of {0}.
                resultMessage = string.Format(LimitedLocalizationText, sizeStr);
            }

            return resultMessage;
        }

        return string.Empty;
    }
    
    private double ConvertBytesToMegabytes(long bytes)
    {
        return (bytes / 1024f) / 1024f;
    }
}
