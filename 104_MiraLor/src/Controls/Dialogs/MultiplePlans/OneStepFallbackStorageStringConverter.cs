/*
 * Reuses the multiple-plans storage text converter, and when the result is a string it prefixes
 * eight no-break spaces to indent it. Other results, including null, pass through unchanged.
 */
using System;
using System.Text;

using System.Windows;
using System.Windows.Controls;
using System.Globalization;

namespace MiraLor.Controls.Dialogs.MultiplePlans
{
    public class OneStepFallbackStorageStringConverter : MultiplePlansStorageStringConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            object baseconvertResult = base.Convert(values, targetType, parameter, culture);

            if(baseconvertResult is string convertResult)
            {
                return "\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0" + convertResult;
            }

            return baseconvertResult;
        }
    }
}
