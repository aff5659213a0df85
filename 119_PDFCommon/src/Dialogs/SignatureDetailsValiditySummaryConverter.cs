/*
 * Builds the multi-line validity summary for a signature from a multi-binding. values[0] is the
 * Signature and values[1] a bool saying whether the document is unmodified. Sections are appended
 * in a fixed order: modification status, permissions, signer identity, signing time and validation
 * time, each followed by a blank line. A missing certificate or an unverified chain ends the text
 * after the identity line. Otherwise the result is trimmed of trailing line breaks.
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
    public class SignatureDetailsValiditySummaryConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Both values are cast directly, so the binding must supply a Signature and then a
            // bool; a value of another type throws.
            Signature signature = (Signature)values[0];
            bool documentIsNotModified = (bool)values[1];

            StringBuilder sb = new StringBuilder();

            switch (signature.ModificationStatus)
            {
                case SignatureModificationStatus.Unknown:
                    {
                        sb.AppendLine(LocalizersRegistry.Localize("DigitalSignature_ModificationStatusDescription_unknown"));
                        break;
                    }
                case SignatureModificationStatus.NoChanges:
                    {
                        // Even with no changes inside the signed content, this flag decides
                        // between "not modified" and "modified but still valid".
                        if(documentIsNotModified)
                        {
                            sb.AppendLine(LocalizersRegistry.Localize("DigitalSignature_ModificationStatusDescription_not_modified"));
                        }
                        else
                        {
                            sb.AppendLine(LocalizersRegistry.Localize("DigitalSignature_ModificationStatusDescription_modified_valid"));
                        }
                        break;
                    }
                // default shares this branch, so any status not named above is reported as
                // modified and invalid.
                default:
                case SignatureModificationStatus.InvalidationNonCritical:
                case SignatureModificationStatus.InvalidationCritical:
                    {
                        sb.AppendLine(LocalizersRegistry.Localize("DigitalSignature_ModificationStatusDescription_modified_invalid"));
                        break;
                    }
            }

            sb.AppendLine();

            // Masking keeps only these two flags, so other permission bits don't affect the
            // choice; FormFillAndSign plus an unrelated bit still matches the FormFillIn case.
            switch (signature.Permissions & (Permissions.FormFillAndSign | Permissions.AnnotationCreationAndModify))
            {
                // Annotation rights alone add no line, leaving just the blank separator below.
                case Permissions.AnnotationCreationAndModify:
                    break;

                case Permissions.FormFillAndSign:
                    sb.AppendLine(LocalizersRegistry.Localize("DigitalSignature_Permissions_FormFillIn"));
                    break;

                case Permissions.FormFillAndSign | Permissions.AnnotationCreationAndModify:
                    sb.AppendLine(LocalizersRegistry.Localize("DigitalSignature_Permissions_FormFillIn_AnnotationsCreate"));
                    break;

                // Reached only when neither flag survives the mask.
                default:
                    sb.AppendLine(LocalizersRegistry.Localize("DigitalSignature_Permissions_None"));
                    break;
            }

            sb.AppendLine();

            // Returns before TrimEnd, so this text keeps its trailing line break.
            if (signature.Certificate == null)
            {
                sb.AppendLine(LocalizersRegistry.Localize("DigitalSignature_Missing_Certificate"));
                return sb.ToString();
            }

            switch (signature.Certificate.ChainStatus)
            {
                // Stops after this line, with no signing or validation time and no trimming.
                case CertificateStatus.NotVerified:
                    {
                        sb.AppendLine(LocalizersRegistry.Localize("DigitalSignature_SignerIdentity_not_verified"));
                        return sb.ToString();
                    }

                case CertificateStatus.UntrustedRoot:
                case CertificateStatus.RootPresentInExcludedCertificates:
                case CertificateStatus.RootCertificateWithUntrustedName:
                    {
                        sb.AppendLine(LocalizersRegistry.Localize("DigitalSignature_SignerIdentity_not_trusted"));
                        break;
                    }

                case CertificateStatus.OK:
                    {
                        // With revocation checks on in settings but not run for this certificate,
                        // the valid line carries that caveat instead.
                        if (SettingsHelper.PerformRevocationChecks && !signature.Certificate.IsRevocationCheckPerformed)
                        {
                            sb.AppendLine(LocalizersRegistry.Localize("DigitalSignature_SignerIdentity_valid_no_revokation_checks_performend"));
                        }
                        else
                        {
                            sb.AppendLine(LocalizersRegistry.Localize("DigitalSignature_SignerIdentity_valid"));
                        }
                        break;
                    }

                case CertificateStatus.TimeNotValid:
                    {
                        sb.AppendLine(LocalizersRegistry.Localize("DigitalSignature_SignerIdentity_time_invalid"));
                        break;
                    }
            }

            // A chain status not named in the switch adds no identity line, yet the time sections
            // still follow.
            sb.AppendLine();

            // The null test below reads the property again; ts only supplies the time.
            TimeStamp ts = signature.TimeStamp;

            if (signature.TimeStamp == null)
            {
                sb.AppendLine(LocalizersRegistry.Localize("DigitalSignature_SigningTime_local"));
            }
            else
            {
                sb.AppendLine(LocalizersRegistry.Localize("DigitalSignature_SigningTime_timestamp"));
                // Uses the default ToString, not the converter's culture argument.
                sb.AppendLine(ts.Time.ToString());
            }

            sb.AppendLine();

            // The label names the moment the certificate was checked at: timestamp time, signing
            // time or the present.
            if (signature.IsVerifiedAtSigningTime)
            {
                if (signature.TimeStamp != null)
                {
                    sb.AppendLine(LocalizersRegistry.Localize("DigitalSignature_ValidationTime_timestamp"));
                }
                else
                {
                    sb.AppendLine(LocalizersRegistry.Localize("DigitalSignature_ValidationTime_signing"));
                }
            }
            else
            {
                sb.AppendLine(LocalizersRegistry.Localize("DigitalSignature_ValidationTime_current"));
            }

            // The moment itself comes from the certificate and is printed the same way under every
            // label.
            sb.AppendLine(signature.Certificate.ValidationTime.ToString());

            // TrimEnd drops the line break left by the last AppendLine.
            return sb.ToString().TrimEnd();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
