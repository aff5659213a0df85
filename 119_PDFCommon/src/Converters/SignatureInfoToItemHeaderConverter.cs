/*
 * Builds the header of a signature list entry. Null info gives null, a field with no signature
 * gives the localized unsigned text, and a signed field gives its revision plus a nested "signed
 * by" string holding the signer info, both placed into a localized template.
 */
using OfficeSuite.Localization;
using PDF.Controls;
using PDFCommon.Utils;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PDFCommon.Converters
{
    public class SignatureInfoToItemHeaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var info = (SignatureInfo)value;
            if (info == null)
            {
                return null;
            }

            var signature = info.Field.Signature;
            if (signature == null)
            {
                return LocalizersRegistry.Localize("DigitalSignaturesItem_unsigned");
            }

            return string.Format(LocalizersRegistry.Localize("DigitalSignaturesItem_signature_info"),
                info.Revision,
                string.Format(LocalizersRegistry.Localize("DigitalSignature_Signed_By"), signature.GetSignerInfo()));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
