/*
 * Maps exceptions from the PDF library and networking into localized message ids, then either
 * shows them in an error dialog or turns them into new exceptions to throw. GetErrorMessageId is
 * the shared core; HandleError, CreateLocalizedError and RethrowLocalizedError each call it and
 * differ only in what they do with the id, or with its absence. The class also exposes the current
 * main window, its view model and the application object, each read from Application.Current at
 * every access.
 */
namespace PDFCommon
{
    using System;
    using System.Linq;
    using System.Net.Http;
    using System.Windows;
    using System.Windows.Controls;
    using PDF;
    using MiraLor;

    /// <summary>
    /// Common functionality available to all applications in the PDF family.
    /// </summary>
    public static class PDFApplication
    {
        /// <summary>
        /// Gets PDF document active in the viewer.
        /// </summary>
        public static PdfDocumentViewModel ActivePdfDocumentViewModel => (Application.Current.MainWindow?.DataContext as PDFCommon.ViewModels.PdfWindowViewModel)?.Document as PdfDocumentViewModel;

        /// <summary>
        /// Null when there is no main window or its DataContext is another type.
        /// </summary>
        public static PDFCommon.ViewModels.PdfWindowViewModel WindowViewModel => Application.Current.MainWindow?.DataContext as PDFCommon.ViewModels.PdfWindowViewModel;

        /// <summary>
        /// Gets the application object.
        /// </summary>
        public static MiraLor.EldaNix App => Application.Current as MiraLor.EldaNix;

        public static PDFMainWindow MainWindow => Application.Current.MainWindow as PDFMainWindow;

        public static readonly string UnsupportedFormatErrorId = "UnsupportedFormatError";
        public static readonly string PDFCommonImageUriString = "pack://application:,,,/PDFCommon;component";
        public static readonly string PDFCommonAssemblyName = "PDFCommon";

        /// <summary>
        /// Created during static initialization, so it binds to the dispatcher of whichever thread
        /// first touches this class; automation test mode passes zero in place of the fixed value.
        /// </summary>
        public static readonly PDFCommon.Environment Environment = new PDFCommon.Environment(
            System.Windows.Threading.Dispatcher.CurrentDispatcher,
            MiraLor.AppConfiguration.AutomationTestModeEnabled ? 0 : 134217728,
            MiraLor.EldaNix.ApplicationName)
        {
            IsEditor = MiraLor.Utils.Products.ProductIdentifier.IsPdfEditor,
        };

        /// <summary>
        /// A null id from the mapping is not an error here; the overload below turns it into the
        /// general failure message.
        /// </summary>
        public static void HandleError(Exception e, bool hasOpenDocument)
        {
            string messageId = GetErrorMessageId(e, hasOpenDocument);
            HandleError(messageId);
        }

        public static void HandleError(string messageId)
        {
            if (messageId == null)
                messageId = "GeneralFailedMessage";

            // Both the message and the title are looked up through the localizer registry, so
            // messageId must be a registry key rather than display text.
            MiraLor.GaldeTix.Show(
                OfficeSuite.Localization.LocalizersRegistry.Localize(messageId),
                OfficeSuite.Localization.LocalizersRegistry.Localize("ErrorTitle"),
                MiraLor.GaldeTixButton.OK,
                MiraLor.GaldeTixImage.Error,
                null);
        }

        /// <summary>
        /// Gets the id of the localized message describing an exception.
        /// </summary>
        public static string GetErrorMessageId(Exception e, bool hasOpenDocument)
        {
            // Peels nested AggregateExceptions down to their first inner exception; if one has
            // none, e becomes null, every check below fails, and the method returns null.
            while (e is AggregateException agg)
            {
                e = agg.InnerException;
            }

            if (e is HttpRequestException)
                return "NoConnectionError";

            if (e is OutOfMemoryException)
                return "OutOfMemoryError";

            // Exceptions that are not the PDF library's Error type get no specific message.
            if (!(e is Error ex))
                return null;

            // Codes with no case here fall through to the final null.
            switch ((PDF.ErrorCode)ex.Code)
            {
                case PDF.ErrorCode.InitErr:
                    return "OutOfMemoryError";

                case PDF.ErrorCode.CorruptedFile:
                case PDF.ErrorCode.RenderFailed:
                case PDF.ErrorCode.FileLoadFailed:
                    // Corrupt, unrenderable or unloadable files only name the file as corrupted while
                    // opening it; once a document is open they get no specific message.
                    if (!hasOpenDocument)
                        return "CorruptedFileError";
                    break;

                // For example, UnsupportedFileFormat while opening yields
                // UnsupportedFormatErrorId, but with a document already open it breaks out and
                // yields null.
                case PDF.ErrorCode.UnsupportedFileFormat:
                case PDF.ErrorCode.UnsupportedFileFormat1:
                    if (!hasOpenDocument)
                        return UnsupportedFormatErrorId;
                    break;

                // The only case that picks between two different ids on hasOpenDocument rather
                // than between an id and null.
                case PDF.ErrorCode.UnsupportedEncMethod:
                    if (!hasOpenDocument)
                        return "UnsupportedEncryptionMethod";
                    else
                        return "UnsupportedCertificate";

                // These deliberately get no message id here and yield null.
                case PDF.ErrorCode.UnsupportedFileFormat2:
                case PDF.ErrorCode.InvalidArgument:
                    break;

                case PDF.ErrorCode.FileOpenFailed:
                    return "AccessDeniedError";

                case PDF.ErrorCode.HttpFailure:
                    return "NoConnectionError";

                case PDF.ErrorCode.SignerCertExpired:
                    return "InvalidCertificateError";

                case PDF.ErrorCode.TimestampExpired:
                    return "InvalidTimestampError";

                case PDF.ErrorCode.UnknownSigningError:
                    break;
                // Unlike the format cases above, this returns the format id whether or not a
                // document is open.
                case PDF.ErrorCode.UnsupportedFileExt:
                    return UnsupportedFormatErrorId;
            }

            // Null means no specific message; HandleError then shows the general message and
            // CreateLocalizedError wraps the original exception.
            return null;
        }

        /// <summary>
        /// Convert an exception from PDF native to a managed exception.
        /// </summary>
        public static Exception CreateLocalizedError(Exception e, bool hasOpenDocument)
        {
            string messageId = GetErrorMessageId(e, hasOpenDocument);
            // Wrapping keeps the original exception, stack trace included, as the inner exception
            // instead of losing it.
            if (messageId == null)
                return new AggregateException(e);

            return new ErrorWithMessageException(
                MiraLor.EldaNix.CurrentMSApp.Resources,
                messageId);
        }

        /// <summary>
        /// Convert an exception from PDF native to a managed exception and rethrow it.
        /// </summary>
        public static void RethrowLocalizedError(Exception e, bool hasOpenDocument)
        {
            // The exception is created fresh, so its own stack trace starts here; the cause
            // survives only as the inner exception when no id was found.
            throw CreateLocalizedError(e, hasOpenDocument);
        }
    }
}
