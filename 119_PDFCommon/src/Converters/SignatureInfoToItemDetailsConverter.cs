/*
 * Builds the detail line of a signature list entry from the SignatureInfo in values[0], the
 * PagesCollection in values[1] and the page-number mode in values[2]. The page text starts as the
 * localized NotAvailable text, and a null info returns null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using PDF.Controls;
using PDF.Controls.Collections;
using PDFCommon.Utils;
using OfficeSuite.Localization;

namespace PDFCommon.Converters
{
    public class SignatureInfoToItemDetailsConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var info = (SignatureInfo)values[0];
            if (info == null)
            {
                return null;
            }

            var page = LocalizersRegistry.Localize("NotAvailable");
            if (values[1] is PagesCollection collection)
            {
                bool showLogicalPageNumber = (bool)values[2];

                // Any exception while looking up or formatting the page keeps the NotAvailable
                // text instead of breaking the binding.
                try
                {
                    int pageIndex = collection.GetPageNumber(info.PageId);
                    if (showLogicalPageNumber)
                    {
                        page = PdfPageNumberParser.GetLogicalPageNumber(pageIndex);
                    }
                    else
                    {
                        // The collection's index starts at zero, so index 0 is shown as page 1.
                        page = (++pageIndex).ToString();
                    }
                }
                catch (Exception)
                {
                }
            }

            return string.Format(LocalizersRegistry.Localize("DigitalSignaturesItem_field_info"), info.Field.FullName, page);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
