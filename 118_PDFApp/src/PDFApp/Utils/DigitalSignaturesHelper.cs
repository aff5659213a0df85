/*
 * Formats signer details from a signature's certificate, finds the signature record behind a
 * widget, opens an earlier signed revision as its own file, and validates one or all signatures in
 * the background. Validation state lives in two static fields shared by both ValidateSignature
 * overloads, ValidateAllSignatures and CancelValidation. Only one validation may run at a time,
 * and starting another throws, so callers should check IsValidationInProgress first. Continuations
 * run on the caller's synchronization context and clear the shared state there.
 */
using PDF.Controls;
using PDF.Controls.Annotations;
using PDFApp.Dialogs;
using System;
using System.Threading;
using System.Threading.Tasks;
using MiraLor;
using MiraLor.Utils;
using System.Windows;
using System.Linq;
using System.IO;
using MiraLor.FileSystemInteractions.XmlSerialization;

namespace PDFApp.Utils
{
    public static class DigitalSignaturesHelper
    {
        /// <summary>
        /// True from the start of a validation until its continuation clears ValidationTask on the
        /// UI context; CancelValidation nulls only the token source, not the task.
        /// </summary>
        public static bool IsValidationInProgress => ValidationTask != null;
        private static CancellationTokenSource CancellationTokenSource;
        private static Task ValidationTask;

        public static string GetSignerInfo(global::PDF.Signature signature)
        {
            string signerInfo = string.Empty;

            if (signature.Certificate is null)
            {
                return signerInfo;
            }

            // The signature's own name wins over the certificate's CN; with name "A" and email
            // "a@x" the result is "A <a@x>", and with only an email it is " <a@x>", with a leading
            // space.
            string signerName = signature.SignerName ?? signature.Certificate?.GetSubjectAttribute("CN");
            if (signerName != null)
            {
                signerInfo = signerName;
            }

            string emailAddress = signature.Certificate?.GetSubjectAttribute("emailAddress");
            if (emailAddress != null)
            {
                signerInfo += " <" + emailAddress + ">";
            }

            return signerInfo;
        }

        public static string GetSignerEmailAddress(global::PDF.Signature signature)
        {
            if (signature.Certificate is null)
            {
                return string.Empty;
            }

            // Returns the email wrapped in angle brackets, or an empty string when there is no
            // certificate or no email attribute.
            string emailAddress = signature.Certificate?.GetSubjectAttribute("emailAddress") ?? string.Empty;
            if (emailAddress != string.Empty)
            {
                emailAddress = "<" + emailAddress + ">";
            }
            return emailAddress;
        }

        /// <summary>
        /// Linear search by widget annotation id; returns the first match, or null when no
        /// signature uses this widget.
        /// </summary>
        public static SignatureInfo FildSignatureInfo(PagedDocument document, SignatureWidget widget)
        {
            foreach (SignatureInfo signature in document.Signatures)
            {
                if (signature.WidgetId == widget.AnnotationId)
                {
                    return signature;
                }
            }

            return null;
        }

        public static void OpenDocumentRevision(SignatureInfo signature)
        {
            //Checking if is not current revision
            MainWindow mainWindow = EldaNix.CurrentObdeTix.MainWindow as MainWindow;
            FileInfo fileInfo = new FileInfo(mainWindow.Model.LocalFilePath);
            // The file counts as the current revision only when the model is unmodified,
            // DeleteFileOnClose is set, and the file length equals the signed size, e.g. 120000
            // bytes on disk and a SignedContentSize of 120000; in that case nothing is opened.
            if (!mainWindow.Model.IsModified
               && mainWindow.Model.DeleteFileOnClose)
            {
                if(fileInfo.Length == signature.Field.Signature.SignedContentSize)
                {
                    // This is the current revision
                    return;
                }
            }
            // Getting temp path
            string path = Path.GetTempPath();
            // And adding the file name and revision number
            path += Path.GetFileNameWithoutExtension(mainWindow.ViewModel.LocalFilePath);
            // A file "Report.pdf" at revision 2 gives "<temp>Report [Revision 2].pdf", so each
            // revision has a stable path that WindowActivator can match.
            path += string.Format(" [Revision {0}]", signature.Revision);
            path += ".pdf";
            // If we opened this file earlier, just activate the window
            if (!WindowActivator.TryActivateOpenedFile(new LocalFileKey(path)))
            {
                // SaveRevision gets the signed content size and the target path, and the file is
                // opened on the UI context only after the save finishes.
                mainWindow.SetRunningTask(mainWindow.Model.SaveRevision(
                    signature.Field.Signature.SignedContentSize, path).ContinueWith(
                    t =>
                    {
                        // Rethrows a save failure so the revision file is not opened.
                        t.GetAwaiter().GetResult();
                        InstanceRunner.Runner.OpenDocumentRevision(path);
                    },
                    TaskScheduler.FromCurrentSynchronizationContext()));
            }
        }

        public static void ValidateSignature(global::PDF.Controls.PagedDocument document, int idx)
        {
            if (ValidationTask != null)
            {
                throw new InvalidOperationException();
            }
            // A fresh token source for each run lets CancelValidation stop exactly this
            // verification.
            CancellationTokenSource = new CancellationTokenSource();
            ValidationTask = document.VerifySignature(
                idx, SettingsHelper.SignaturesValidationTime, SettingsHelper.PerformRevocationChecks, CancellationTokenSource.Token);
            // ContinueWith runs whether verification succeeded, failed or was cancelled, so the
            // state is always cleared and the details dialog for signature idx always opens.
            ValidationTask.ContinueWith(t =>
                {
                    ValidationTask = null;
                    CancellationTokenSource = null;
                    SignatureDetailsDialog.ShowDialog(document.Signatures.ElementAt(idx).Field.Signature);
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public static void ValidateSignature(global::PDF.Controls.PagedDocument document, SignatureWidget widget)
        {
            // Maps the widget to its index in document.Signatures; when no signature matches,
            // nothing is validated and nothing throws.
            for (int i = 0; i < document.Signatures.Count; i++)
            {
                if (document.Signatures.ElementAt(i).WidgetId == widget.AnnotationId)
                {
                    ValidateSignature(document, i);
                    return;
                }
            }
        }

        public static void ValidateAllSignatures(global::PDF.Controls.PagedDocument document)
        {
            if (ValidationTask != null)
            {
                throw new InvalidOperationException();
            }
            CancellationTokenSource = new CancellationTokenSource();
            ValidationTask = document.VerifySignatures(
                SettingsHelper.SignaturesValidationTime,
                SettingsHelper.PerformRevocationChecks,
                CancellationTokenSource.Token);

            // Unlike the single-signature path, this continuation only clears the state and shows
            // no dialog.
            ValidationTask.ContinueWith(t =>
            {
                CancellationTokenSource = null;
                ValidationTask = null;
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public static void CancelValidation()
        {
            // Does nothing when no validation runs; otherwise it cancels, drops the token source,
            // and blocks until the task ends through IgnoreCancel.
            if (CancellationTokenSource != null)
            {
                CancellationTokenSource.Cancel();
                CancellationTokenSource = null;
                ValidationTask.IgnoreCancel().Wait();
            }
        }
    }
}
