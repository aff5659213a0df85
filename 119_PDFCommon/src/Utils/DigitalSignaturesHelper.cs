/*
 * Builds display strings for signers from certificate subject fields, maps a signature widget to
 * its signature entry, decides whether a signature may be cleared, writes out and opens a signed
 * revision, and runs signature validation. Validation is limited to one run at a time through two
 * static fields. The start methods set them, and a continuation on the caller's synchronization
 * context clears them when the task ends, so IsValidationInProgress reports whether a run is still
 * pending.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PDF;
using PDFCommon.Dialogs;
using PDFCommon.ViewModels;
using PDF.Controls;
using PDF.Controls.Annotations;

namespace PDFCommon.Utils
{
    public static class DigitalSignaturesHelper
    {
        /// <summary>
        /// Both fields are set together when a validation starts and are shared by every validation
        /// method; the start methods throw while ValidationTask is non-null.
        /// </summary>
        static CancellationTokenSource CancellationTokenSource;
        static Task ValidationTask;

        public static bool IsValidationInProgress => ValidationTask != null;

        public static string GetSignerInfo(Signature signature)
        {
            return GetSignerInfo(signature.Certificate, signature.SignerName);
        }

        public static string GetSignerInfo(Certificate certificate, string signerName)
        {
            // The name comes from the given signer name, then the subject CN, then OU, and the
            // emailAddress attribute is appended in angle brackets. For example, CN "Signer" with
            // email x gives "Signer <x>", while an email alone gives " <x>" with a leading space.
            var name = string.Empty;
            if (certificate == null)
            {
                // With no certificate the result is empty, even if a signer name was passed.
                return name;
            }
            if (signerName == null)
            {
                signerName = certificate.GetSubjectAttribute("CN");
            }
            if (signerName == null)
            {
                signerName = certificate.GetSubjectAttribute("OU");
            }
            if (signerName != null)
            {
                name = signerName;
            }
            var email = certificate.GetSubjectAttribute("emailAddress");
            if (email != null)
            {
                name = string.Concat(name, " ", "<", email, ">");
            }
            return name;
        }

        public static string GetSignerEmailAddress(Signature signature)
        {
            if (signature.Certificate == null)
            {
                return string.Empty;
            }
            var emailAddress = signature.Certificate?.GetSubjectAttribute("emailAddress") ?? string.Empty;

            // A non-empty address is wrapped in angle brackets, and otherwise an empty string is
            // returned.
            return emailAddress != string.Empty ? "<" + emailAddress + ">" : emailAddress;
        }

        public static SignatureInfo FildSignatureInfo(PagedDocument document, PDF.Controls.Annotations.SignatureWidget widget)
        {
            // Returns the first signature in document order whose own widget id, or any widget id
            // of its field, matches the widget; null when none does.
            foreach (var signature in document.Signatures)
            {
                if (signature.WidgetId == widget.AnnotationId)
                {
                    return signature;
                }
                if (signature.Field == null)
                {
                    continue;
                }
                foreach (var widgetId in signature.Field.WidgetIds)
                {
                    if (widgetId == widget.AnnotationId)
                    {
                        return signature;
                    }
                }
            }
            return null;
        }

        public static void ClearSignature(SignatureInfo signature)
        {
            signature.Field.ResetValue();
        }

        public static bool CanClearSignature(PagedDocument document, SignatureInfo signatureInfo)
        {
            // Clearing needs a signed, editable field whose signature carries a private key, and
            // the document's effective permissions must include the FormFillIn bit.
            return signatureInfo != null &&
                signatureInfo.Field.Signature != null &&
                !signatureInfo.Field.IsReadOnly &&
                signatureInfo.Field.Signature.HasPrivateKey &&
                (document.EffectivePermissions & Permissions.FormFillIn) == Permissions.FormFillIn;
        }

        public static void OpenDocumentRevision(SignatureInfo signature)
        {
            var main = PDFApplication.MainWindow;

            FileInfo fileInfo = new FileInfo(main.Model.LocalFilePath);

            if (!main.Model.IsModified && main.Model.DeleteFileOnClose && fileInfo.Length == signature.Field.Signature.SignedContentSize)
            {
                // The current file is exactly what's signified unmodified, no need to save a revision for opening.
                return;
            }

            // Example: a document named "Report.pdf" at revision 2 becomes "Report [Revision
            // 2].pdf" in the temp folder, so each revision maps to a fixed path.
            var filename = Path.GetTempPath();
            filename += Path.GetFileNameWithoutExtension(main.ViewModel.Document.LocalFilePath);
            filename += string.Format(" [Revision {0}]", signature.Revision);
            filename += ".pdf";

            var recoveryFilesManager = CommonServiceLocator.ServiceLocator.Current.GetInstance<MiraLor.IRecoveryFilesManager>();

            // If a window already has that path open, it is brought forward instead of writing the
            // revision again.
            if (MiraLor.Utils.WindowActivator.TryActivateOpenedFile(fileKey: new MiraLor.FileSystemInteractions.XmlSerialization.LocalFileKey(filename),
                                                                    recoveryFilesManager))
            {
                return;
            }

            // The revision is saved up to the signed content size, then the continuation runs on
            // the UI context. GetResult rethrows a failed save, so the revision is opened only
            // after a successful write.
            main.SetPdfRunningTask(main.Model.SaveRevision(signature.Field.Signature.SignedContentSize, filename).
                ContinueWith(
                        (t) =>
                        {
                            t.GetAwaiter().GetResult();
                            MiraLor.InstanceRunner.Runner.OpenDocumentRevision(filename);
                        }, TaskScheduler.FromCurrentSynchronizationContext()), "PDF.OpenDocumentRevision");
        }

        public static void ValidateSignature(PagedDocument document, int idx, bool showDetails = true)
        {
            // A second call while a run is pending throws; IsValidationInProgress tells callers
            // whether that will happen.
            if (ValidationTask != null)
            {
                throw new InvalidOperationException();
            }

            CancellationTokenSource = new CancellationTokenSource();
            ValidationTask = document.VerifySignature(idx, SettingsHelper.SignaturesValidationTime, SettingsHelper.PerformRevocationChecks, CancellationTokenSource.Token);
            // The continuation runs whether the task succeeded, failed or was cancelled. It resets
            // the shared state and then, if asked, shows the details dialog for the signature at
            // idx when its field holds one.
            ValidationTask.ContinueWith((t) =>
            {
                ValidationTask = null;
                CancellationTokenSource = null;
                if (showDetails)
                {
                    var signature = document.Signatures.ElementAt(idx).Field.Signature;
                    if (signature != null)
                    {
                        SignatureDetailsDialog.ShowDialog(document, signature);
                    }
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public static void ValidateSignature(PagedDocument document, SignatureWidget widget, bool showDetails = true)
        {
            // Matches only on each signature's own WidgetId, not on its field's other widgets, and
            // does nothing when no signature matches.
            for (int i = 0; i < document.Signatures.Count; ++i)
            {
                if (document.Signatures.ElementAt(i).WidgetId == widget.AnnotationId)
                {
                    ValidateSignature(document, i, showDetails);
                    break;
                }
            }
        }

        public static void ValidateAllSignatures(PagedDocument document)
        {
            if (ValidationTask != null)
            {
                throw new InvalidOperationException();
            }

            CancellationTokenSource = new CancellationTokenSource();
            ValidationTask = document.VerifySignatures(SettingsHelper.SignaturesValidationTime, SettingsHelper.PerformRevocationChecks, CancellationTokenSource.Token, null);
            ValidationTask.ContinueWith((t) =>
            {
                CancellationTokenSource = null;
                ValidationTask = null;
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public static void CancelValidation()
        {
            if (CancellationTokenSource == null)
            {
                return;
            }
            // Only the token source is cleared here. ValidationTask stays set until its
            // continuation runs, so IsValidationInProgress remains true and new validations throw
            // until the cancelled task finishes.
            CancellationTokenSource.Cancel();
            CancellationTokenSource = null;
        }
    }
}
