/*
 * Builds the detail line for a signature list item by combining the signature field's full name
 * with the page the signature sits on. The page is given as its page label or as its 1-based
 * number.
 */
using OfficeSuite.Localization;
using System;
using System.Globalization;
using System.Windows.Data;

namespace PDFApp.Converters
{
    public class SignatureInfoToItemDetailsConverter : IMultiValueConverter
    {
        /// <summary>
        /// Expects values[0] to be a SignatureInfo, values[1] the pages collection and values[2] a
        /// bool that chooses labels.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var signatureInfo = ((PDF.Controls.SignatureInfo)values[0]);
            if (signatureInfo == null)
                return null;

            // This localized "not available" text stays as the page text when there is no pages
            // collection or when the page lookup throws.
            var pageLabelAsStr = LocalizersRegistry.Localize("NotAvailable");

            var pages = values[1] as PDF.Controls.Collections.PagesCollection;
            if (pages != null)
            {
                var showLabels = (bool)values[2];

                try
                {
                    var pageIndex = pages.GetPageNumber(signatureInfo.PageId);

                    if (showLabels)
                        pageLabelAsStr = pages.PageLabel(pageIndex);
                    else
                        pageLabelAsStr = (++pageIndex).ToString();
                }
                catch (Exception)
                {
                }
            }

            var fieldName = signatureInfo.Field.FullName;

            return string.Format(LocalizersRegistry.Localize("DigitalSignaturesItem_field_info"), fieldName, pageLabelAsStr);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
