/*
 * Wraps asynchronous XPS writing: WriteAsync starts a write from an XpsDocumentWriterData, and
 * completion, cancellation, progress and print-ticket requests are reported through the events, so
 * handlers should be attached before the call.
 */
using System;
using System.Printing;
using System.Threading;
using System.Windows.Documents.Serialization;
using System.Windows.Xps.Packaging;

namespace MiraLor.Printing
{
    public interface IXpsDocumentWriter
    {
        event EventHandler<WritingCompletedEventArgs> WritingCompleted;
        event EventHandler<WritingPrintTicketRequiredEventArgs> WritingPrintTicketRequired;
        event EventHandler<WritingCancelledEventArgs> WritingCancelled;
        event EventHandler<PrintProgressChangedEventArgs> WritingProgressChanged;

        /// <summary>
        /// Returns void, so the outcome reaches callers only through the events above and not
        /// through a Task.
        /// </summary>
        void WriteAsync(XpsDocumentWriterData data, CancellationToken cancellationToken);
    }
}
