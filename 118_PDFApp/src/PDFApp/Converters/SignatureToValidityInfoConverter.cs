/*
 * Turns a PDF.Signature's status into a localized description. Valid and Invalid put their status
 * text into a shared description format. Draft, Locked and any other status return the unknown
 * description directly. Anything that is not a signature, or null, gives null.
 */
using OfficeSuite.Localization;
using System;
using System.Globalization;
using System.Windows.Data;

namespace PDFApp.Converters
{
    public class SignatureToValidityInfoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || !(value is PDF.Signature))
                return null;

            string validity;

            switch (((PDF.Signature)value).Status)
            {
                // Draft and Locked have no verdict to report, so they share the unknown text with
                // the default case.
                case PDF.SignatureStatus.Draft:
                case PDF.SignatureStatus.Locked:
                    return LocalizersRegistry.Localize("DigitalSignature_UNKNOWN_Description");

                case PDF.SignatureStatus.Valid:
                    validity = LocalizersRegistry.Localize("DigitalSignature_Status_VALID");
                    break;

                case PDF.SignatureStatus.Invalid:
                    validity = LocalizersRegistry.Localize("DigitalSignature_Status_INVALID");
                    break;

                default:
                    return LocalizersRegistry.Localize("DigitalSignature_UNKNOWN_Description");
            }

            return string.Format(LocalizersRegistry.Localize("DigitalSignature_Description"), validity);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
