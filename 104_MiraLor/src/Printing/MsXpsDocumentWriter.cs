/*
 * Prints an XPS file through the native MSPrintDocument component while exposing the same events
 * as the WPF-based writer. WriteAsync picks a print ticket in the order explicit ticket, the
 * queue's user ticket, then the queue's default ticket. It passes the printer name, file, job
 * description and ticket XML to WriteAsyncInternal without awaiting it. The native print is
 * awaited as a task bound to the cancellation token and a progress reporter. Cancellation and
 * completion are then raised through the context captured at construction, and the COM object is
 * released.
 */
using QuareFen.Core.Contracts.Interfaces;
using EvviTo;
using System;
using System.IO;
using System.Printing;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Documents.Serialization;
using System.Windows.Xps.Serialization;
using Windows.Storage.Streams;
using ILogger = QuareFen.Core.Contracts.Interfaces.ILogger;

namespace MiraLor.Printing;

public class MsXpsDocumentWriter : IXpsDocumentWriter
{
    private readonly ILogger logger;
    /// <summary>
    /// Captured from the constructing thread. It is null when that thread has no synchronization
    /// context.
    /// </summary>
    private readonly SynchronizationContext? capturedContext;

    public event EventHandler<WritingPrintTicketRequiredEventArgs>? WritingPrintTicketRequired;
    public event EventHandler<PrintProgressChangedEventArgs>? WritingProgressChanged;
    public event EventHandler<WritingCancelledEventArgs>? WritingCancelled;
    public event EventHandler<WritingCompletedEventArgs>? WritingCompleted;

    public MsXpsDocumentWriter(ILogger logger)
    {
        this.logger = logger;
        this.capturedContext = SynchronizationContext.Current;
    }

    private void OnNativePrintTicketRequested(MSPrintDocument sender, PrintTicketRequestedEventArgs args)
    {
        // With no subscriber, the native request keeps its own ticket.
        if (WritingPrintTicketRequired is null) return;

        try
        {
            PrintTicketLevel wpfLevel = (PrintTicketLevel)args.CurrentPrintTicketLevel;

            WritingPrintTicketRequiredEventArgs wpfArgs = new(wpfLevel, args.Sequence);

            // Send blocks this native callback until the handler has run on the captured context,
            // so a ticket set by the handler is visible below. When no context was captured, the
            // handler is not invoked.
            capturedContext?.Send(_ =>
            {
                WritingPrintTicketRequired.Invoke(this, wpfArgs);
            }, null);

            if (wpfArgs.CurrentPrintTicket is not null)
            {
                Stream outStream = args.PrintTicket.AsStream();
                // The stream is truncated first so that a shorter new ticket leaves no trailing
                // bytes of the old XML.
                outStream.SetLength(0);
                wpfArgs.CurrentPrintTicket.SaveTo(outStream);
                outStream.Flush();
            }
        }
        catch (Exception ex)
        {
            // Errors are logged rather than rethrown, so they never propagate into the native
            // callback.
            logger.LogError(ex);
        }
    }

    public void WriteAsync(XpsDocumentWriterData data, CancellationToken cancellationToken)
    {
        // Without a queue, or when none of the three tickets exists, no job starts and no event is
        // raised.
        if (data.PrintQueue is not null &&
            (data.PrintTicket ?? data.PrintQueue.UserPrintTicket ?? data.PrintQueue.DefaultPrintTicket) is { } ticket)
        {
            string printerName = data.PrintQueue.FullName;
            string jobName = data.PrintQueue.CurrentJobSettings.Description;

            // The task is not awaited, so WriteAsync returns before printing finishes and reports
            // results only through the events.
            WriteAsyncInternal(
                printerName,
                data.FileName,
                jobName,
                ticket.GetXmlStream(),
                cancellationToken
            ).Forget(logger);
        }
    }

    private async Task WriteAsyncInternal(
        string printerName,
        string xpsFile,
        string jobName,
        Stream ticketStream,
        CancellationToken cancellationToken)
    {
        MSPrintDocument? nativeDoc = new(new PrintingLogger(logger));

        nativeDoc.PrintTicketRequested += OnNativePrintTicketRequested;

        Exception? caughtException = null;
        bool cancelled = false;

        // Progress<T> captures the synchronization context that is current when it is created,
        // here the caller's, so handlers run there rather than on the native thread.
        Progress<PrintProgressInfo> progressReport = new(info =>
           WritingProgressChanged?.Invoke(this, new PrintProgressChangedEventArgs(info.CurrentPageTotal)));

        try
        {
            IRandomAccessStream nativeStream = ticketStream.AsRandomAccessStream();
            try
            {
                // AsTask ties the token and the reporter to the native operation. Cancelling ends
                // the await with an OperationCanceledException.
                await nativeDoc.PrintXpsAsync(printerName, xpsFile, jobName, nativeStream)
                    .AsTask(cancellationToken, progressReport);
            }
            finally
            {
                nativeStream?.Dispose();
            }
        }
        catch (Exception ex) when (ex is OperationCanceledException || ex is TaskCanceledException)
        {
            cancelled = true;
            WritingCancelledEventArgs cancelArgs = new(ex);
            RaiseOnUIThread(WritingCancelled, cancelArgs);
        }
        catch (Exception ex)
        {
            caughtException = ex;
        }
        finally
        {
            // WritingCompleted is raised for every outcome, with any caught exception attached.
            // The nested finally releases the COM object even if a handler throws.
            try
            {
                WritingCompletedEventArgs wpfCompletedArgs = new(cancelled, null, caughtException);
                RaiseOnUIThread(WritingCompleted, wpfCompletedArgs);
            }
            finally
            {
                if (nativeDoc != null && Marshal.IsComObject(nativeDoc))
                {
                    Marshal.ReleaseComObject(nativeDoc);
                }
            }
        }
    }

    private void RaiseOnUIThread<T>(EventHandler<T>? handler, T args) where T : EventArgs
    {
        if (handler == null) return;

        // The event is posted asynchronously from another thread. On the captured context itself,
        // or when none was captured, handlers run inline.
        if (capturedContext is not null && capturedContext != SynchronizationContext.Current)
        {
            capturedContext.Post(_ => handler(this, args), null);
        }
        else
        {
            handler(this, args);
        }
    }

    private void OnNativeProgressChanged(EvviTo.PrintProgressInfo info)
    {
        WritingProgressChanged?.Invoke(this, new PrintProgressChangedEventArgs(info.CurrentPageTotal));
    }
}
