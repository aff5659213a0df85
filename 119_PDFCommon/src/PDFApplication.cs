/*
 * Static helpers reach the running WPF application, its main window and that window's view models
 * through type checks, each yielding null when the current object is not of the expected type.
 * They also turn exceptions into localized error-message resource ids. GetErrorMessageId does the
 * mapping, and its result feeds two paths: HandleError shows the message in an error dialog, while
 * CreateLocalizedError and RethrowLocalizedError wrap it in a new exception. A null id means no
 * specific message.
 */
#nullable enable
using QuareFen.Wpf;
using QuareFen.Wpf.ViewModels;
using MiraLor;
using OfficeSuite.Localization;
using PDFCommon.ViewModels;
using System;
using System.Net.Http;
using System.Windows;

namespace PDFCommon
{
    public static class PDFApplication
    {
        public static readonly string UnsupportedFormatErrorId = "UnsupportedFormatError";

        public static readonly string PDFCommonImageUriString = "pack://application:,,,/PDFCommon;component";

        public static readonly string PDFCommonAssemblyName = "PDFCommon";

        /// <summary>
        /// Yields null when there is no main window, when its DataContext is not a
        /// PdfWindowViewModel, or when that view model's Document is not a PdfDocumentViewModel.
        /// </summary>
        public static PdfDocumentViewModel? ActivePdfDocumentViewModel => Application.Current.MainWindow?.DataContext is PdfWindowViewModel pdfWindowViewModel ? pdfWindowViewModel.Document as PdfDocumentViewModel : null;


        public static PdfWindowViewModel? WindowViewModel => Application.Current.MainWindow?.DataContext as PdfWindowViewModel;

        public static EldaNix? App => Application.Current as EldaNix;

        public static PDFMainWindow? MainWindow => Application.Current.MainWindow as PDFMainWindow;

        public static void HandleError(Exception e, bool hasOpenDocument)
        {
            HandleError(GetErrorMessageId(e, hasOpenDocument));
        }

        public static void HandleError(string? messageId)
        {
            // GetErrorMessageId returns null for exceptions it does not map, so through
            // HandleError(Exception, bool) those cases still show this generic message rather than
            // nothing.
            if (messageId == null)
            {
                messageId = "GeneralFailedMessage";
            }

            // Both the body and the title are resource ids resolved through LocalizersRegistry,
            // and the dialog offers only an OK button.
            GaldeTix.Show(LocalizersRegistry.Localize(messageId), LocalizersRegistry.Localize("ErrorTitle"), GaldeTixButton.OK, GaldeTixImage.Error);
        }

        public static string? GetErrorMessageId(Exception? e, bool hasOpenDocument)
        {
            // Only InnerException is followed at each level, so any other inner exceptions are
            // ignored. For example, an AggregateException wrapping an AggregateException that
            // wraps an HttpRequestException resolves to "NoConnectionError". If an InnerException
            // is null, e becomes null, no check below matches, and the method returns null.
            while (e is AggregateException aggregateException)
            {
                e = aggregateException.InnerException;
            }

            if (e is HttpRequestException)
            {
                return "NoConnectionError";
            }

            if (e is OutOfMemoryException)
            {
                return "OutOfMemoryError";
            }

            if (!(e is PDF.Error error))
            {
                return null;
            }

            // The numeric code is cast to the enum, and any value without a case below falls to
            // default and yields null.
            PDF.ErrorCode errorCode = (PDF.ErrorCode)error.Code;
            switch (errorCode)
            {
                case PDF.ErrorCode.InitErr:
                    return "OutOfMemoryError";

                case PDF.ErrorCode.CorruptedFile:
                case PDF.ErrorCode.RenderFailed:
                case PDF.ErrorCode.FileLoadFailed:
                    // Load and render failures get a message only when no document is open. With a
                    // document already open, null is returned.
                    if (!hasOpenDocument)
                    {
                        return "CorruptedFileError";
                    }

                    return null;

                case PDF.ErrorCode.UnsupportedFileFormat:
                case PDF.ErrorCode.UnsupportedFileFormat1:
                    if (!hasOpenDocument)
                    {
                        return UnsupportedFormatErrorId;
                    }

                    return null;

                case PDF.ErrorCode.UnsupportedFileFormat2:
                    return null;

                case PDF.ErrorCode.FileOpenFailed:
                    return "AccessDeniedError";

                case PDF.ErrorCode.OperationCanceled:
                case PDF.ErrorCode.InvalidArgument:
                case PDF.ErrorCode.CertAdd2ListFail:
                    return null;

                // The same code maps to different ids depending on context: encryption when
                // opening a file, certificate when a document is already open.
                case PDF.ErrorCode.UnsupportedEncMethod:
                    if (!hasOpenDocument)
                    {
                        return "UnsupportedEncryptionMethod";
                    }

                    return "UnsupportedCertificate";

                case PDF.ErrorCode.UnknownSigningError:
                    return null;

                case PDF.ErrorCode.HttpFailure:
                    return "NoConnectionError";

                case PDF.ErrorCode.SignerCertExpired:
                    return "InvalidCertificateError";

                case PDF.ErrorCode.TimestampExpired:
                    return "InvalidTimestampError";

                case PDF.ErrorCode.NotSupported:
                    return null;

                case PDF.ErrorCode.UnsupportedFileExt:
                    return UnsupportedFormatErrorId;

                default:
                    return null;
            }
        }

        public static Exception CreateLocalizedError(Exception e, bool hasOpenDocument)
        {
            // With no mapped id, the original exception is wrapped unchanged. Passing that wrapper
            // back to GetErrorMessageId unwraps it and again yields null.
            if (!(GetErrorMessageId(e, hasOpenDocument) is string message))
            {
                return new AggregateException(e);
            }

            // Requires a running EldaNix; the message id is resolved against its resources.
            return new ErrorWithMessageException(EldaNix.CurrentMSApp!.Resources, message);
        }

        /// <summary>
        /// Rethrows an exception as one with a localized message.
        /// </summary>
        /// <param name="e">The original exception.</param>
        /// <param name="hasOpenDocument">Whether the PDF document is open.</param>
        /// <exception cref="AggregateException">Contains the original exception.</exception>
        /// <exception cref="ErrorWithMessageException">Carries a localized message based on the original exception's type.</exception>
        public static void RethrowLocalizedError(Exception e, bool hasOpenDocument)
        {
            // Always throws, so callers never continue past this call.
            throw CreateLocalizedError(e, hasOpenDocument);
        }
    }
}
