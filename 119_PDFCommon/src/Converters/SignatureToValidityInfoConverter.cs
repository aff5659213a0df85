/*
 * Turns a Signature into a localized validity description. Valid and NotValid fill the shared
 * description template with the matching localized status word, while NotSigned, NotVerified and
 * any other status get the unknown description. A null or non-Signature value returns null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using OfficeSuite.Localization;
using PDF;

namespace PDFCommon.Converters
{
    public class SignatureToValidityInfoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || !(value is Signature))
            {
                return null;
            }

            switch (((Signature)value).Status)
            {
                case SignatureStatus.NotSigned:
                case SignatureStatus.NotVerified:
                    return LocalizersRegistry.Localize("DigitalSignature_UNKNOWN_Description");
                case SignatureStatus.Valid:
                    return string.Format(LocalizersRegistry.Localize("DigitalSignature_Description"),
                        LocalizersRegistry.Localize("DigitalSignature_Status_VALID"));
                case SignatureStatus.NotValid:
                    return string.Format(LocalizersRegistry.Localize("DigitalSignature_Description"),
                        LocalizersRegistry.Localize("DigitalSignature_Status_INVALID"));
                default:
                    return LocalizersRegistry.Localize("DigitalSignature_UNKNOWN_Description");
            }

        }

        /// <summary>
        /// Throws, so bindings that use this converter must be one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
