/*
 * Shows a modal window of details for one signature. The static ShowDialog builds a Context from
 * the document and signature, sets it as DataContext and blocks until the window closes. The
 * button handlers read the signature back through that DataContext. They then open a
 * certificate-chain dialog for the signer's certificate or the timestamp's, choosing the
 * validation time from settings.
 */
using MiraLor;
using MiraLor.Controls;
using QuareFen.Wpf.Dialogs;
using PDF;
using PDF.Controls;
using PDFApp.Dialogs;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PDFCommon.Dialogs
{
    public partial class SignatureDetailsDialog : DialogWindow
    {
        /// <summary>
        /// Binding source for the dialog; both values are fixed at construction.
        /// </summary>
        public class Context
        {
            public Context(PagedDocument document, Signature signature)
            {
                this.Signature = signature;
                // Compares the document's original file size with the signature's signed content
                // size; 48000 and 48000 gives true, and any unequal pair gives false.
                this.IsLastRevision = document.OriginalFileSize == signature.SignedContentSize;
            }

            public Signature Signature { get; private set; }
            public bool IsLastRevision { get; private set; }
        }

        /// <summary>
        /// This is protected because it is meant to be accessed from inheriting classes
        /// </summary>
        protected SignatureDetailsDialog()
        {
            InitializeComponent();
        }

        public Signature Signature
        {
            // Null when DataContext is unset or is not a Context; both handlers treat that as
            // nothing to show.
            get { return (DataContext as Context)?.Signature; }
        }

        /// <summary>
        /// Displays the signature details dialog.
        /// </summary>
        public static void ShowDialog(PagedDocument document, Signature signature)
        {
            SignatureDetailsDialog dialog = new SignatureDetailsDialog();
            dialog.DataContext = new Context(document, signature);
            // Calls the inherited instance Window.ShowDialog, not this static method, so the call
            // returns only after the window closes.
            dialog.ShowDialog();
        }

        private void OnClose(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OnShowCertificate(object sender, RoutedEventArgs e)
        {
            if (Signature == null ||
                Signature.Certificate == null)
            {
                return;
            }

            SignatureValidationTime validationTime = Utils.SettingsHelper.SignaturesValidationTime;
            // Validating at timestamp time needs a timestamp, so a signature without one falls
            // back to system time.
            if (validationTime == SignatureValidationTime.Timestamp && Signature.TimeStamp == null)
            {
                validationTime = SignatureValidationTime.System;
            }
            CertificateChainDialog.ShowDialog(Signature.Certificate, validationTime);
        }

        private void OnShowTimestampCertificate(object sender, RoutedEventArgs e)
        {
            if (Signature == null ||
                Signature.TimeStamp == null ||
                Signature.TimeStamp.Certificate == null)
            {
                return;
            }

            // The timestamp's own certificate is checked at system time whatever the setting says.
            CertificateChainDialog.ShowDialog(Signature.TimeStamp.Certificate, SignatureValidationTime.System);
        }
    }
}
