/*
 * Shows a certificate and its issuer chain as a nested tree and describes whichever certificate is
 * selected. The static ShowDialog walks from the given certificate up through IssuerCertificate,
 * nests each node under its issuer's node and selects the starting certificate. Selecting a tree
 * item re-runs UpdateCertificateInfo, which fills the date, issuer and subject fields and a status
 * text. That text depends on the certificate's ChainStatus and on the ValidationTime passed in by
 * the caller. A button opens the standard Windows certificate viewer for the selected certificate.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Localization;
using PDF;
using Telerik.Windows.Controls;

using MiraLor;

namespace PDFApp.Dialogs
{
    /// <summary>
    /// Interaction logic for CertificateChainDialog.xaml
    /// </summary>
    public partial class CertificateChainDialog : DialogWindowBase
    {
        public CertificateChainDialog()
        {
            InitializeComponent();
        }

        public SignatureValidationTime ValidationTime { get; protected set; }

        public static void ShowDialog(Certificate certificate, SignatureValidationTime validationTime)
        {
            var dlg = new CertificateChainDialog();
            dlg.TreeView.SelectionChanged += dlg.OnSelectedItemChanged;
            dlg.ValidationTime = validationTime;
            RadTreeViewItem treeViewItem = null;
            RadTreeViewItem selectedTreeViewItem = null;
            while (certificate != null)
            {
                var prevTreeViewItem = treeViewItem;
                treeViewItem = new RadTreeViewItem();
                treeViewItem.DataContext = certificate;
                // Only the first pass has no previous node, so only the starting certificate is
                // marked selected.
                if (prevTreeViewItem != null)
                    treeViewItem.Items.Add(prevTreeViewItem);
                else
                {
                    treeViewItem.IsSelected = true;
                    selectedTreeViewItem = treeViewItem;
                }
                treeViewItem.Header = GetCertificateName(certificate);
                treeViewItem.IsExpanded = true;
                certificate = certificate.IssuerCertificate;
            }
            // When the certificate passed in is null the loop never runs, no item is added and the
            // dialog opens with an empty tree and blank fields.
            if (treeViewItem != null)
            {
                dlg.TreeView.Items.Add(treeViewItem);
                // The selection was set while the nodes were being built, so the details panel is
                // filled here directly for the selected certificate.
                dlg.UpdateCertificateInfo();
                if (selectedTreeViewItem != null)
                    selectedTreeViewItem.Focus();
            }
            dlg.ShowDialog();
        }

        /// <summary>
        /// Returns null only for OK, and UpdateCertificateInfo uses that null to choose the "path
        /// is valid" text. Every other status gets a localized sentence.
        /// </summary>
        private static string GetErrorDescription(CertificateStatus status)
        {
            switch (status)
            {
                case CertificateStatus.NotVerified:
                    return LocalizersRegistry.Localize("CertificateChain_StatusDescription_Unknown");

                case CertificateStatus.OK:
                    return null;

                case CertificateStatus.UntrustedRoot:
                    return LocalizersRegistry.Localize("CertificateChain_StatusDescription_UnknownCA");

                case CertificateStatus.TimeNotValid:
                    return string.Format(LocalizersRegistry.Localize("CertificateChain_StatusDescription_Error"), LocalizersRegistry.Localize("CertificateChain_StatusDescription_TimeInvalid"));

                // Any other status value is inserted by its enum name into the localized error
                // template.
                default:
                    return string.Format(LocalizersRegistry.Localize("CertificateChain_StatusDescription_Error"), status);
            }
        }

        /// <summary>
        /// Despite its name, treeViewItem holds the Certificate bound to the selected tree node,
        /// and nothing is updated when no node is selected. On an error status the warning image is
        /// shown with the error text. Otherwise the image is hidden and a multi-line text is built.
        /// </summary>
        private void UpdateCertificateInfo()
        {
            var treeViewItem = (TreeView.SelectedItem as RadTreeViewItem)?.DataContext as Certificate;
            if (treeViewItem == null)
                return;

            this.ValidFrom.Text = treeViewItem.ValidFrom.ToString();
            this.ValidTo.Text = treeViewItem.ValidTo.ToString();
            this.IssuedBy.Text = treeViewItem.GetIssuerAttribute("CN");
            this.IssuedTo.Text = GetCertificateName(treeViewItem);

            var errorDescription = GetErrorDescription(treeViewItem.ChainStatus);

            if (errorDescription != null)
            {
                this.CertificateDetailsWarningImage.Visibility = Visibility.Visible;
                this.StatusDescription.Text = errorDescription;
            }
            else
            {
                this.CertificateDetailsWarningImage.Visibility = Visibility.Collapsed;
                var builder = new StringBuilder();
                builder.AppendLine(LocalizersRegistry.Localize("CertificateChain_StatusDescription_PathIsValid"));
                builder.AppendLine();
                // The validation-time sentence has two variants, one that also mentions revocation
                // checks when IsRevocationCheckPerformed is set. A ValidationTime outside the
                // three listed cases adds no sentence.
                if (treeViewItem.IsRevocationCheckPerformed)
                {
                    switch (ValidationTime)
                    {
                        case SignatureValidationTime.Signing:
                            builder.AppendLine(LocalizersRegistry.Localize("CertificateChain_StatusDescription_ValiadionAnRevocationChecksTime_Signing"));
                            break;
                        case SignatureValidationTime.SecureSigning:
                            builder.AppendLine(LocalizersRegistry.Localize("CertificateChain_StatusDescription_ValiadionAnRevocationChecksTime_SecureSigning"));
                            break;
                        case SignatureValidationTime.Current:
                            builder.AppendLine(LocalizersRegistry.Localize("CertificateChain_StatusDescription_ValiadionAnRevocationChecksTime_Current"));
                            break;
                    }
                }
                else
                {
                    switch (ValidationTime)
                    {
                        case SignatureValidationTime.Signing:
                            builder.AppendLine(LocalizersRegistry.Localize("CertificateChain_StatusDescription_ValiadionChecksTime_Signing"));
                            break;
                        case SignatureValidationTime.SecureSigning:
                            builder.AppendLine(LocalizersRegistry.Localize("CertificateChain_StatusDescription_ValiadionChecksTime_SecureSigning"));
                            break;
                        case SignatureValidationTime.Current:
                            builder.AppendLine(LocalizersRegistry.Localize("CertificateChain_StatusDescription_ValiadionChecksTime_Current"));
                            break;
                    }
                }
                // The certificate's own ValidationTime value is appended after the sentence that
                // introduces it.
                builder.AppendLine(treeViewItem.ValidationTime.ToString());
                this.StatusDescription.Text = builder.ToString();
            }
        }

        /// <summary>
        /// Uses the subject CN and falls back to emailAddress when the CN lookup gives null.
        /// Whatever the second lookup gives, null included, is returned and used as the node header
        /// and the "issued to" text.
        /// </summary>
        public static string GetCertificateName(Certificate certificate)
        {
            var name = certificate.GetSubjectAttribute("CN");
            if(name == null)
                name = certificate.GetSubjectAttribute("emailAddress");
            return name;
        }

        private void OnShowCertificateDetails(object sender, RoutedEventArgs e)
        {
            var treeViewItem = (TreeView.SelectedItem as RadTreeViewItem)?.DataContext as Certificate;
            if (treeViewItem == null)
                return;

            // Builds an X509Certificate2 from the raw certificate bytes in Data and passes it to
            // the Windows certificate display.
            System.Security.Cryptography.X509Certificates.X509Certificate2UI.DisplayCertificate(new System.Security.Cryptography.X509Certificates.X509Certificate2(treeViewItem.Data));
        }

        private void OnClose(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Hooked up in ShowDialog, so every change of the selected node refreshes the details
        /// panel.
        /// </summary>
        private void OnSelectedItemChanged(object sender, SelectionChangedEventArgs e)
        {
            this.UpdateCertificateInfo();
        }
    }
}
