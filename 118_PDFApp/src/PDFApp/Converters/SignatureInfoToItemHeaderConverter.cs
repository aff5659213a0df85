/*
 * Builds the header text for a signature list item. An unsigned field gives a fixed localized
 * text. A signed one inserts the revision and a localized "signed by" text, built from the signer
 * info, into a format string.
 */
using OfficeSuite.Localization;
using System;
using System.Globalization;
using System.Windows.Data;

namespace PDFApp.Converters
{
    public class SignatureInfoToItemHeaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var signatureInfo = ((PDF.Controls.SignatureInfo)value);
            if (signatureInfo == null)
                return null;

            var signature = signatureInfo.Field.Signature;
            // A field with no signature is shown as unsigned, and the signer and revision are not
            // looked up.
            if (signature == null)
                return LocalizersRegistry.Localize("DigitalSignaturesItem_unsigned");
            
            var resDigitalSignerInfo = string.Format(LocalizersRegistry.Localize("DigitalSignature_Signed_By"),
                          PDFApp.Utils.DigitalSignaturesHelper.GetSignerInfo(signature));

            return string.Format(LocalizersRegistry.Localize("DigitalSignaturesItem_signature_info"), signatureInfo.Revision, resDigitalSignerInfo);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
