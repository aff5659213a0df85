/*
 * Produces the short signature caption. It starts with a localized signed-by line holding the
 * signer info from DigitalSignaturesHelper. Signing time, reason and location follow, each only
 * when present and each on its own line.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Data;
using PDF;
using PDFCommon.Utils;
using OfficeSuite.Localization;

namespace PDFCommon.Dialogs
{
    public class SignatureInfoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a Signature; a value of another type throws on this cast.
            Signature signature = (Signature)value;

            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format(LocalizersRegistry.Localize("DigitalSignature_Signed_By"), DigitalSignaturesHelper.GetSignerInfo(signature)));

            if (signature.SigningTime != null)
            {
                // A line break comes before the time, as for every other optional part.
                sb.AppendLine();
                // The localized pattern decides where and how the time appears.
                sb.AppendFormat(LocalizersRegistry.Localize("DigitalSignature_Signing_Time"), signature.SigningTime);
            }

            string reason = signature.SigningReason;
            // Only null skips the reason; an empty string still adds a line with its label.
            if (reason != null)
            {
                sb.AppendLine();
                sb.AppendFormat(LocalizersRegistry.Localize("DigitalSignature_Signing_Reason"), reason);
            }

            string location = signature.SigningLocation;
            if (location != null)
            {
                sb.AppendLine();
                sb.AppendFormat(LocalizersRegistry.Localize("DigitalSignature_Signing_Location"), location);
            }

            // No trailing line break, because each break is added before a part rather than after
            // it.
            return sb.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
