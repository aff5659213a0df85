/*
 * Turns a PDF signature or certificate into localized multi-line text through one-way value
 * converters, and hosts the details window that shows them. The info converter gives signer, time,
 * reason and location; the summary converter gives modification status, permissions, signer
 * identity, timestamp source and validation time, as blank-line-separated paragraphs; the
 * signer-info converter describes chain building and revocation checks. The dialog is opened only
 * through its static ShowDialog, which puts the signature in DataContext, and its buttons open the
 * certificate chain of the signature or of its timestamp.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace PDFApp.Dialogs
{
    public class SignatureInfoConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value must be a PDF.Signature; the cast throws for any other type.
            var signature = (PDF.Signature)value;

            var builder = new StringBuilder();

            // The signer text from DigitalSignaturesHelper.GetSignerInfo fills the placeholder of
            // the localized format string.
            builder.AppendLine(string.Format(OfficeSuite.Localization.LocalizersRegistry.Localize("DigitalSignature_Signed_By"), Utils.DigitalSignaturesHelper.GetSignerInfo(signature)));
            
            // Each optional field adds a line only when it is non-null; each AppendFormat is
            // followed by AppendLine, so every line ends in a newline.
            if (signature.SigningTime != null)
            {
                builder.AppendFormat(OfficeSuite.Localization.LocalizersRegistry.Localize("DigitalSignature_Signing_Time"), signature.SigningTime);
                builder.AppendLine();
            }

            if (signature.SigningReason != null)
            {
                builder.AppendFormat(OfficeSuite.Localization.LocalizersRegistry.Localize("DigitalSignature_Signing_Reason"), signature.SigningReason);
                builder.AppendLine();
            }

            if (signature.SigningLocation != null)
            {
                builder.AppendFormat(OfficeSuite.Localization.LocalizersRegistry.Localize("DigitalSignature_Signing_Location"), signature.SigningLocation);
                builder.AppendLine();
            }

            return builder.ToString();
        }

        /// <summary>
        /// The converters are one-way; binding back throws.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }

    /// <summary>
    /// Paragraphs come in fixed order: modification, permissions, identity, timestamp, validation
    /// time, with the last three skipped when the certificate is missing.
    /// </summary>
    public class SignatureDetailsValiditySummaryConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var signature = (PDF.Signature)value;

            var builder = new StringBuilder();
            
            switch (signature.ModificationStatus)
            {
                case PDF.SignatureModificationStatus.Unknown:
                    builder.AppendLine(OfficeSuite.Localization.LocalizersRegistry.Localize("DigitalSignature_ModificationStatusDescription_unknown"));
                    break;

                case PDF.SignatureModificationStatus.NotModified:
                    // An unmodified signature that is not on the last revision means later
                    // revisions exist, so the modified-valid text is used instead.
                    if (signature.IsLastRevision)
                        builder.AppendLine(OfficeSuite.Localization.LocalizersRegistry.Localize("DigitalSignature_ModificationStatusDescription_not_modified"));
                    else
                        builder.AppendLine(OfficeSuite.Localization.LocalizersRegistry.Localize("DigitalSignature_ModificationStatusDescription_modified_valid"));
                    break;

                // Invalid, Permissions and any unlisted status all give the same modified-invalid
                // text.
                case PDF.SignatureModificationStatus.Invalid:
                case PDF.SignatureModificationStatus.Permissions:
                    builder.AppendLine(OfficeSuite.Localization.LocalizersRegistry.Localize("DigitalSignature_ModificationStatusDescription_modified_invalid"));
                    break;

                default:
                    builder.AppendLine(OfficeSuite.Localization.LocalizersRegistry.Localize("DigitalSignature_ModificationStatusDescription_modified_invalid"));
                    break;
            }

            builder.AppendLine();

            // Only the form-fill and annotation bits are compared: permissions holding FillForms
            // plus other bits mask to FillForms and give the form fill-in line.
            switch (signature.Permissions & (PDF.Permissions)(PDF.Permissions.FillForms | PDF.Permissions.AddOrModifyAnnotations))
            {
                case PDF.Permissions.FillForms:
                    builder.AppendLine(OfficeSuite.Localization.LocalizersRegistry.Localize("DigitalSignature_Permissions_FormFillIn"));
                    break;

                case PDF.Permissions.FillForms | PDF.Permissions.AddOrModifyAnnotations:
                    builder.AppendLine(OfficeSuite.Localization.LocalizersRegistry.Localize("DigitalSignature_Permissions_FormFillIn_AnnotationsCreate"));
                    break;

                // Annotations alone add no line, and a mask with neither bit adds the
                // no-permissions line.
                case PDF.Permissions.AddOrModifyAnnotations:
                    break;

                default:
                    builder.AppendLine(OfficeSuite.Localization.LocalizersRegistry.Localize("DigitalSignature_Permissions_None"));
                    break;
            }

            // certificate

            builder.AppendLine();

            // Without a certificate, the identity, timestamp and validation-time paragraphs cannot
            // be built, so the text ends here.
            if (signature.Certificate == null)
            {
                builder.AppendLine(OfficeSuite.Localization.LocalizersRegistry.Localize("DigitalSignature_Missing_Certificate"));
                return builder.ToString();
            }

            switch (signature.Certificate.ChainStatus)
            {
                // An untrusted root also ends the text early, with no timestamp or validation-time
                // paragraphs.
                case PDF.CertificateStatus.UntrustedRoot:
                    builder.AppendLine(OfficeSuite.Localization.LocalizersRegistry.Localize("DigitalSignature_SignerIdentity_not_verified"));
                    return builder.ToString();

                case PDF.CertificateStatus.Revoked:
                case PDF.CertificateStatus.RevocationStatusUnknown:
                case PDF.CertificateStatus.OfflineRevocation:
                    builder.AppendLine(OfficeSuite.Localization.LocalizersRegistry.Localize("DigitalSignature_SignerIdentity_not_trusted"));
                    break;

                case PDF.CertificateStatus.Trusted:
                    // A trusted chain gets the valid-without-checks text only when settings ask
                    // for revocation checks and none were run on this certificate.
                    if (Utils.SettingsHelper.PerformRevocationChecks && !signature.Certificate.IsRevocationCheckPerformed)
                        builder.AppendLine(OfficeSuite.Localization.LocalizersRegistry.Localize("DigitalSignature_SignerIdentity_valid_no_revokation_checks_performend"));
                    else
                        builder.AppendLine(OfficeSuite.Localization.LocalizersRegistry.Localize("DigitalSignature_SignerIdentity_valid"));
                    break;

                case PDF.CertificateStatus.Expired:
                    builder.AppendLine(OfficeSuite.Localization.LocalizersRegistry.Localize("DigitalSignature_SignerIdentity_time_invalid"));
                    break;
            }

            builder.AppendLine();

            // timestamp

            var timestamp = signature.TimeStamp;
            // Without a timestamp the signing time is the local one; otherwise the timestamp label
            // is followed by its time, formatted with ToString.
            if (signature.TimeStamp == null)
            {
                builder.AppendLine(OfficeSuite.Localization.LocalizersRegistry.Localize("DigitalSignature_SigningTime_local"));
            }
            else
            {
                builder.AppendLine(OfficeSuite.Localization.LocalizersRegistry.Localize("DigitalSignature_SigningTime_timestamp"));
                builder.AppendLine(timestamp.Time.ToString());
            }

            builder.AppendLine();

            // The label names which moment the certificate was checked against: the timestamp or
            // the signing time when verified at signing time, otherwise the current time.
            if (signature.IsVerifiedAtSigningTime)
            {
                if (signature.TimeStamp != null)
                    builder.AppendLine(OfficeSuite.Localization.LocalizersRegistry.Localize("DigitalSignature_ValidationTime_timestamp"));
                else
                    builder.AppendLine(OfficeSuite.Localization.LocalizersRegistry.Localize("DigitalSignature_ValidationTime_signing"));
            }
            else
                builder.AppendLine(OfficeSuite.Localization.LocalizersRegistry.Localize("DigitalSignature_ValidationTime_current"));

            // The certificate's ValidationTime follows the label as a separate line.
            builder.AppendLine(signature.Certificate.ValidationTime.ToString());

            return builder.ToString();
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }

    /// <summary>
    /// Reads a PDF.Certificate; null and an untrusted root both give an empty string.
    /// </summary>
    public class SignatureDetailsSignerInfoConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var certificate = (PDF.Certificate)value;

            if (certificate == null)
                return string.Empty;

            var builder = new StringBuilder();

            switch (certificate.ChainStatus)
            {
                // Expired and unlisted statuses report a failed path and return without any
                // revocation paragraph.
                case PDF.CertificateStatus.UntrustedRoot:
                    return builder.ToString();

                case PDF.CertificateStatus.Trusted:
                case PDF.CertificateStatus.Revoked:
                case PDF.CertificateStatus.RevocationStatusUnknown:
                case PDF.CertificateStatus.OfflineRevocation:
                    builder.AppendLine(OfficeSuite.Localization.LocalizersRegistry.Localize("DigitalSignature_ChainStatus_path_successfully_built"));
                    break;

                case PDF.CertificateStatus.Expired:
                    builder.AppendLine(OfficeSuite.Localization.LocalizersRegistry.Localize("DigitalSignature_ChainStatus_path_building_failed"));
                    return builder.ToString();

                default:
                    builder.AppendLine(OfficeSuite.Localization.LocalizersRegistry.Localize("DigitalSignature_ChainStatus_path_building_failed"));
                    return builder.ToString();
            }

            builder.AppendLine();

            // Revocation text goes by priority: checks done, else not required for a trusted
            // certificate, else required but skipped.
            if (certificate.IsRevocationCheckPerformed)
                builder.AppendLine(OfficeSuite.Localization.LocalizersRegistry.Localize("DigitalSignature_RevocationChecks_Done"));
            else if (certificate.IsTrusted)
                builder.AppendLine(OfficeSuite.Localization.LocalizersRegistry.Localize("DigitalSignature_RevocationChecks_NotRequired"));
            else
                builder.AppendLine(OfficeSuite.Localization.LocalizersRegistry.Localize("DigitalSignature_RevocationChecks_RequiredSkipped"));

            return builder.ToString();
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }

    public partial class SignatureDetailsDialog : MiraLor.DialogWindowBase
    {
        /// <summary>
        /// The constructor is protected, so outside code opens the window through the static
        /// ShowDialog.
        /// </summary>
        protected SignatureDetailsDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null when DataContext is not a PDF.Signature, which makes both certificate buttons do
        /// nothing.
        /// </summary>
        public PDF.Signature Signature { get { return DataContext as PDF.Signature; } }

        /// <summary>
        /// Sets the signature as DataContext and calls the window's modal ShowDialog, which returns
        /// once the window closes.
        /// </summary>
        public static void ShowDialog(PDF.Signature signature)
        {
            var dialog = new SignatureDetailsDialog()
            {
                DataContext = signature
            };

            dialog.ShowDialog();
        }

        private void OnClose(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OnShowCertificate(object sender, RoutedEventArgs e)
        {
            if (Signature == null || Signature.Certificate == null)
                return;

            // The validation time comes from the settings; a timestamp setting needs a timestamp
            // on the signature, else the signing time is used.
            var validationTime = Utils.SettingsHelper.SignaturesValidationTime;

            if (validationTime == PDF.SignatureValidationTime.Timestamp && Signature.TimeStamp == null)
                validationTime = PDF.SignatureValidationTime.Signing; // fall back to Signing

            CertificateChainDialog.ShowDialog(Signature.Certificate, validationTime);
        }

        private void OnShowTimestampCertificate(object sender, RoutedEventArgs e)
        {
            if (Signature == null || Signature.TimeStamp == null || Signature.TimeStamp.Certificate == null)
                return;

            // A timestamp certificate is always checked at the signing time, whatever the settings
            // say.
            CertificateChainDialog.ShowDialog(Signature.TimeStamp.Certificate, PDF.SignatureValidationTime.Signing);
        }
    }
}
