/*
 * Turns a bound certificate into signer-info text. The text is one line on whether the chain path
 * was built and, when it was, a blank line and one line on revocation checking. A null certificate
 * or an unverified chain yields an empty string.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;
using PDF;
using OfficeSuite.Localization;

namespace PDFCommon.Dialogs
{
    public class SignatureDetailsSignerInfoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This is a direct cast, so a value of another type throws InvalidCastException; only
            // null reaches the empty result below.
            Certificate cert = (Certificate)value;

            if(cert == null)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();

            switch (cert.ChainStatus)
            {
                case CertificateStatus.NotVerified:
                    {
                        // The builder is still empty here, so an unverified chain shows no text at
                        // all.
                        return sb.ToString();
                    }

                // These root problems still count as a successfully built path and go on to the
                // revocation line.
                case CertificateStatus.OK:
                case CertificateStatus.UntrustedRoot:
                case CertificateStatus.RootPresentInExcludedCertificates:
                case CertificateStatus.RootCertificateWithUntrustedName:
                    {
                        sb.AppendLine(LocalizersRegistry.Localize("DigitalSignature_ChainStatus_path_successfully_built"));
                        break;
                    }

                case CertificateStatus.TimeNotValid:
                    {
                        sb.AppendLine(LocalizersRegistry.Localize("DigitalSignature_ChainStatus_path_building_failed"));
                        return sb.ToString();
                    }

                // TimeNotValid and every unlisted status get the same failure line and return
                // early, skipping the revocation part.
                default:
                    {
                        sb.AppendLine(LocalizersRegistry.Localize("DigitalSignature_ChainStatus_path_building_failed"));
                        return sb.ToString();
                    }
            }

            sb.AppendLine();

            // A performed check takes precedence over trust, so a trusted certificate with
            // IsRevocationCheckPerformed true shows Done, not NotRequired.
            if (cert.IsRevocationCheckPerformed)
            {
                sb.AppendLine(LocalizersRegistry.Localize("DigitalSignature_RevocationChecks_Done"));
            }
            else if (cert.IsTrusted)
            {
                sb.AppendLine(LocalizersRegistry.Localize("DigitalSignature_RevocationChecks_NotRequired"));
            }
            else
            {
                sb.AppendLine(LocalizersRegistry.Localize("DigitalSignature_RevocationChecks_RequiredSkipped"));
            }

            return sb.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way converter for display; binding back throws.
            throw new NotImplementedException();
        }
    }
}
